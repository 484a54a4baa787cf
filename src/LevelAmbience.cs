/*
 * Holds a level's past and future ambience clips and releases both references when destroyed.
 */
using UnityEngine;

public class LevelAmbience : MonoBehaviour {
    
    public AudioClip ambienceFuture;
    public AudioClip ambiencePast;
    
    public LevelAmbience() {   
    }

    public void OnDestroy() {
        ambienceFuture = null;
        ambiencePast = null;  
    }
}
