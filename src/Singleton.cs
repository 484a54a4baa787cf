/*
 * Gives each MonoBehaviour type T one lazily found scene instance: Instance searches the scene on
 * first use and logs an error, returning null, if there is none, and OnDestroy clears the cached
 * instance.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if(instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));

                if(instance == null)
                {
                    Debug.LogError("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
                }
            }

            return instance;
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
