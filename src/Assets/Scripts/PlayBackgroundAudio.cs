/*
 * Starts a background music clip on the "BGM" track, once per scene start when enabled, unless
 * that clip is already playing there. If the "INTRO" track is playing, it first waits frame by
 * frame until the first intro source has under one second left, so the music follows on from the
 * intro.
 */
using System.Collections;
using UnityEngine;
using GarraliaAudioManager;

public class PlayBackgroundAudio : MonoBehaviour 
{
    public AudioClip clip;
    public bool loop;

    public bool playOnStart;

    void Start ()
    {
        if (playOnStart)
            StartCoroutine(PlayAudio());
	}
	
    IEnumerator PlayAudio ()
    {
        if (!AudioManager.IsClipPlayingOnTrack(clip, "BGM"))
        {
            if (AudioManager.IsTrackPlaying("INTRO"))
            {
                AudioSource[] sources = AudioManager.GetAudioSourcesOnTrack("INTRO");

                // For example, a 10 s intro at 4 s keeps waiting for about 5 more seconds.
                while (sources.Length > 0 && sources[0].clip.length - sources[0].time > 1f)
                {
                    yield return null;
                }
            }

            AudioManager.PlayClip(clip, "BGM", 1, loop);
			AudioManager.FadeTrackVolume("BGM", AudioManager.GetTrackVolume("BGM"), 1, 0);
        }
    }
}
