/*
 * Plays the assigned intro clip on the "INTRO" track when the scene starts.
 */
using UnityEngine;
using GarraliaAudioManager;

public class PlayIntroAudio : MonoBehaviour 
{
    public AudioClip introClip;

	void Start () 
    {
        AudioManager.PlayClip(introClip, "INTRO");
	}
}
