/*
 * Wraps Unity's Social API for achievements and keeps the object across scene loads. Start calls
 * Login, and Authenticate reports to OnAuthenticationDone. On success, that callback loads
 * achievements into userAchievements, which HasAchievement searches. ReportAchievement sends 100
 * percent progress and reloads the list once the report succeeds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCenterController : MonoBehaviour {
    protected static GameCenterController instance;

    public bool IsLoggedIn { get; protected set; }
    public bool HasLoadedAchievements { get; protected set; }
    
    protected List<UnityEngine.SocialPlatforms.IAchievement> userAchievements = new List<UnityEngine.SocialPlatforms.IAchievement>();

    public static GameCenterController Instance {
        get {
            if (instance == null) {
                // Looked up in the scene on first access and then cached. The setter lets another
                // object replace the cached instance.
                instance = (GameCenterController)FindObjectOfType(typeof(GameCenterController));
            }
            return instance;
        }
        set { instance = value; }
    }

    protected void Awake() {
        DontDestroyOnLoad(gameObject);
        
        IsLoggedIn = false;
        HasLoadedAchievements = false;
    }

    protected void Start() {
        Login();
    }
    

    protected void OnAuthenticationDone(bool result)
    {
        IsLoggedIn = result;
        if (result)
        {
            Social.LoadAchievements(OnLoadAchievementsDone);
        }
    }


    protected void OnLoadAchievementsDone(UnityEngine.SocialPlatforms.IAchievement[] achievements)
    {
        // Replaces the previous list rather than merging into it, so the list reflects only the
        // latest load.
        userAchievements = new List<UnityEngine.SocialPlatforms.IAchievement>(achievements);
        HasLoadedAchievements = true;
    }

    protected void OnReportAchievementDone(bool result)
    {
        // The reported achievement is loaded back, so HasAchievement answers for it.
        if (result)
        {
            Social.LoadAchievements(OnLoadAchievementsDone);
        }
    }
    
    protected void OnLoadAchievementsDescriptionsDone(UnityEngine.SocialPlatforms.IAchievementDescription[] descriptions)
    {
    }
    
    public void Login()
    {
        Social.localUser.Authenticate(OnAuthenticationDone);
    }
    
    public bool HasAchievement(string ID)
    {
        // The list is empty until achievements load, so this returns false before then. An
        // achievement counts only when its id matches and it is completed.
        foreach (UnityEngine.SocialPlatforms.IAchievement achievement in userAchievements)
        {
            if (achievement.id == ID && achievement.completed)
            {
                return true;
            }
        }
        return false;
    }
    
    public void ReportAchievement(string achievementID)
    {
        Social.ReportProgress(achievementID, 100.0, OnReportAchievementDone);
    }
}
