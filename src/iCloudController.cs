/*
 * Keeps one persistent iCloudController. GetInstance finds an existing controller or creates an
 * "iCloud" object to hold one. Awake destroys any extra object and marks the remaining one to
 * outlive scene loads.
 */
using UnityEngine;

public class iCloudController : MonoBehaviour
{
    public iCloudController()
    {
    }

    static iCloudController instance = null;

    public static iCloudController GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(iCloudController)) as iCloudController;

            if (instance == null)
            {
                Debug.Log("Error: Unable to locate the iCloudController");
                GameObject container = new GameObject("iCloud");
                instance = container.AddComponent<iCloudController>();
            }
        }
        return instance;
    }
    public void UnlockEpisode(Episode episodeToUnlock)
    {
    }
    public void UnlockChapter(Episode episode, int chapterToUnlock, bool alwaysSave = false)
    {
    }
    private void SaveToCloud(int key, int value)
    {

    }
    void Awake()
    {
        // The count includes this instance, so when another controller already exists this one
        // destroys its whole GameObject.
        Object[] objs = FindObjectsOfType(typeof(iCloudController));
        if (objs.Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
}
