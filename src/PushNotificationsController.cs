/*
 * Static wrappers around OneSignal for push notification registration and user tags. Tags are
 * string pairs: SendTag with only a key sends "true", and SendPurchaseStatus writes "true" or
 * "false" under the purchased:ep2 key.
 */
using System;
using UnityEngine;

public class PushNotificationsController : MonoBehaviour {

	protected const float CHECK_PURCHASE_STATUS_WAIT_TIME = 20;
    protected const string APP_ID = "YOUR_PUSH_APP_ID";
    protected const string GOOGLE_PROJECT_NUMBER = "YOUR_GOOGLE_PROJECT_NUMBER"; // DOUBLES AS PROJECT ID
    
	protected const string PURCHASED_EP2 = "purchased:ep2";
    protected const string TRUE_STRING = "true";
    protected const string FALSE_STRING = "false";
	
    public static void CheckLevelForRegistering(string levelName)
    {
        // Registration is requested only when one of these two exact level names is passed; any
        // other name has no effect.
        if (levelName == "031_police_station_backyard" || levelName == "061_riverbed")
        {
            if (Game.DEBUG_BUILD)
			{
                Debug.Log("(PushNotificationsController) - Asking the user to allow us to send him Push Notification");
			}
            RegisterForPushNotifications();
        }
    }
	
	public static void SendTag(String key, String value)
	{
		OneSignal.SendTag(key, value);
	}
	
	public static void SendTag(String key)
	{
		SendTag(key, TRUE_STRING);
	}

    public static void SendPurchaseStatus(bool hasPurchased)
	{
		SendTag(PURCHASED_EP2, hasPurchased ? TRUE_STRING : FALSE_STRING);
    }
	
	public static void DeleteTag(String key)
	{
		OneSignal.DeleteTag(key);
	}
	
	// iOS Only
    public static void RegisterForPushNotifications()
	{
		// Any exception from OneSignal is swallowed, so a failed registration never interrupts
		// play; it is logged only in debug builds.
		try {
			OneSignal.RegisterForPushNotifications();
		}
		catch {
			if (Game.DEBUG_BUILD) {
                Debug.Log("(PushNotificationsController) - RegisterForPushNotifications() failed!");
			}
		}
	}

    public static void PostNotification(String message, double sendAfterSeconds)
	{
    }
}
