/*
 * Keeps one object across scene loads through Awake. It is reached through a static Instance that
 * is found with FindObjectOfType on first access and then cached. Unlike GameCenterController,
 * Instance has no setter.
 */
using UnityEngine;
using System.Collections.Generic;

public class GooglePlayGameServiceController : MonoBehaviour {
    protected bool hasAskedUserToLogin = false;

    protected static GooglePlayGameServiceController instance;

    protected List<string> achievementsWaitingToBeUnlocked = new List<string>();
    
    public static GooglePlayGameServiceController Instance {
        get {
            if (instance == null) {
                instance = (GooglePlayGameServiceController)FindObjectOfType(typeof(GooglePlayGameServiceController));
            }
            return instance;
        }
    }

    protected void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    protected void OnEnable() {
    }

    protected void OnDisable() {
    }

    public void ReportAchievement(string achievementID) {
    }

    protected void OnAuthenticationSucceded(string userID) {
    }

    protected void OnAuthenticationFailed(string userID) {
    }
}
