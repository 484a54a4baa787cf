/*
 * Deactivates and destroys its GameObject in Awake whenever Application.platform reports that the
 * app is running on Android.
 */
using UnityEngine;

public class KillOnAndroid : MonoBehaviour {
    
    public bool DoNotKillInImmersiveMode;

    public KillOnAndroid() { }

    public void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
            Kill();
    }

    private void Kill()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
