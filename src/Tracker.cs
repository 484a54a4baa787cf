/*
 * Holds two static flags for a player-data session. Any call to StartSession or LogEvent
 * initializes it on first use. LogEvent sends the event, parameter and value to
 * PushNotificationsController as one colon-joined tag.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Used to track specific player data
/// </summary>
public class Tracker
{
    //----------------------------------------------
    // Private member variables

    private static bool isStarted = false;
    private static bool isInitialized = false;

    
    //----------------------------------------------
    // General functions

    public static void Initialize()
    {
        isInitialized = true;
    }


    public static void StartSession()
    {
        if(!isInitialized)
        {
            Initialize();
        }

        if(isStarted)
        {
            return;
        }
    }

    public static void EndSession()
    {
        if(!isInitialized)
        {
            return;
        }

        isStarted = false;
    }

    public static void LogEvent(string theEvent, string parameter, string value)
    {
        if(!isInitialized)
        {
            Initialize();
        }

        Dictionary<string, string> dict = new Dictionary<string, string>();
        // Dictionary.Add throws if parameter is null.
        dict.Add(parameter, value);

        // For example, event "start", parameter "chapter" and value "2" produce the tag
        // "start:chapter:2".
        PushNotificationsController.SendTag(theEvent + ":" + parameter + ":" + value);
    }
}//END class Tracker
