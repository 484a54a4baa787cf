using UnityEngine;
using System.Collections.Generic;

public class GameCenterController : MonoBehaviour {
    /// <summary>
    /// Lazily found on first access; Instance stays null if no such object is in the loaded scenes.
    /// </summary>
    protected static GameCenterController instance;

    public bool IsLoggedIn { get; protected set; }
    public bool HasLoadedAchievements { get; protected set; }
    
    protected List<UnityEngine.SocialPlatforms.IAchievement> userAchievements = new List<UnityEngine.SocialPlatforms.IAchievement>();

    public static GameCenterController Instance {
        get {
            if (instance == null) {
                instance = (GameCenterController)FindObjectOfType(typeof(GameCenterController));
            }
            return instance;
        }
        // The setter lets another object replace the cached instance.
        set { instance = value; }
    }

    protected void Awake() {
        // Kept across scene loads so achievement state survives level changes.
        DontDestroyOnLoad(gameObject);
        
        IsLoggedIn = false;
        HasLoadedAchievements = false;
    }

    protected void Start() {
    }
    

    protected void OnAuthenticationDone(bool result)
    {
    }


    protected void OnLoadAchievementsDone(UnityEngine.SocialPlatforms.IAchievement[] achievements)
    {
    }

    protected void OnReportAchievementDone(bool result)
    {
    }
    
    protected void OnLoadAchievementsDescriptionsDone(UnityEngine.SocialPlatforms.IAchievementDescription[] descriptions)
    {
    }
    
    public void Login()
    {
    }
    
    public bool HasAchievement(string ID)
    {
        // Always false in this build, whatever the ID.
        return false;
    }
    
    public void ReportAchievement(string achievementID)
    {
    }
}
