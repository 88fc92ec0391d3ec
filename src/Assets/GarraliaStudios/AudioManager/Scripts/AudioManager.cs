/*
 * Plays clips through AudioSources grouped by track name, keeping a volume per track and fading it
 * over time. The static AudioManager passes every call to one AudioTracks component, which is
 * created on first use and kept across scenes. AudioTracks keeps a Track for each name, and each
 * Track holds Voices that pair an AudioSource with the clip's own volume and an optional finished
 * callback. A source sounds at voice volume times track volume, so fades change only the track's
 * factor. Update steps the fades each frame and fires the callbacks of voices that have stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraliaAudioManager
{
    // Plays clips on named tracks ("BGM", "INTRO"; effects without a track share one) of AudioSources, with a volume and fades per track.
    public static class AudioManager
    {
        #region Variables

        static AudioTracks mTracks;

        #endregion Variables
        #region Properties

        // the tracks live on one object kept across scenes, made when first needed
        static AudioTracks tracks
        {
            get
            {
                // Unity's == treats a destroyed component as null, so if the [AudioManager] object
                // is gone it is made again here.
                if (mTracks == null)
                {
                    mTracks = new GameObject("[AudioManager]").AddComponent<AudioTracks>();
                    UnityEngine.Object.DontDestroyOnLoad(mTracks.gameObject);
                }
                return mTracks;
            }
        }

        #endregion Properties

        // A named track plays one clip at a time; effects overlap. onFinished is called when the clip has stopped.
        public static void PlayClip(AudioClip clip, string track = null, float volume = 1, bool loop = false, Action onFinished = null)
        {
            // A null clip is ignored, and its onFinished is never called.
            if (clip == null)
                return;

            // With no track given, the clip goes to the shared effects track, where several clips
            // can sound at once.
            tracks.Play(clip, track ?? AudioTracks.Effects, volume, loop, onFinished);
        }

        public static bool IsTrackPlaying(string track)
        {
            return Array.Exists(GetAudioSourcesOnTrack(track), s => s.isPlaying);
        }

        public static bool IsClipPlayingOnTrack(AudioClip clip, string track)
        {
            return Array.Exists(GetAudioSourcesOnTrack(track), s => s.isPlaying && s.clip == clip);
        }

        public static AudioSource[] GetAudioSourcesOnTrack(string track)
        {
            // Get creates the track when the name is new. Asking about an unknown track therefore
            // adds an empty one and returns no sources, so IsTrackPlaying gives false.
            return tracks.Get(track).voices.ConvertAll(v => v.source).ToArray();
        }

        public static float GetTrackVolume(string track)
        {
            // A track that was never faded reports 1.
            return tracks.Get(track).volume;
        }

        // From one volume to another in time seconds (0: at once).
        public static void FadeTrackVolume(string track, float from, float to, float time)
        {
            tracks.Fade(track, from, to, time, 0, false);
        }

        // Silences the track, then after delay seconds raises it to full volume in time seconds.
        public static void FadeInTrack(string track, float time, float delay)
        {
            tracks.Fade(track, 0, 1, time, delay, false);
        }

        // After delay seconds lowers the track to silence in time seconds and stops it.
        public static void FadeOutTrack(string track, float time, float delay)
        {
            // The fade starts from the track's current volume, so a half-faded track goes down
            // from where it is.
            tracks.Fade(track, GetTrackVolume(track), 0, time, delay, true);
        }
    }

    // The AudioSources of every track; runs the fades frame by frame.
    public class AudioTracks : MonoBehaviour
    {
        public const string Effects = "SFX";

        public class Voice
        {
            public AudioSource source;
            /// <summary>
            /// The clip's own volume, kept so that a track fade can rescale it.
            /// </summary>
            public float volume;
            public Action onFinished;
        }

        public class Track
        {
            public List<Voice> voices = new List<Voice>();
            /// <summary>
            /// This factor stays after a fade ends, so a clip played on a track faded to 0 is
            /// silent until a later fade raises the track.
            /// </summary>
            public float volume = 1;
            public bool fading, stopWhenFaded;
            public float fadeFrom, fadeTo, fadeTime, fadeDelay, fadeElapsed;
        }

        Dictionary<string, Track> tracks = new Dictionary<string, Track>();

        public Track Get(string name)
        {
            Track track;
            if (!tracks.TryGetValue(name, out track))
                tracks[name] = track = new Track();
            return track;
        }

        public void Play(AudioClip clip, string name, float volume, bool loop, Action onFinished)
        {
            Track track = Get(name);
            // On the effects track only an idle voice is reused. On any other track the first
            // voice is taken whether it is playing or not, so a named track keeps one source and a
            // new clip cuts off the old one.
            Voice voice = track.voices.Find(v => !v.source.isPlaying || name != Effects);
            if (voice == null)
            {
                voice = new Voice { source = gameObject.AddComponent<AudioSource>() };
                track.voices.Add(voice);
            }

            // The callback of the clip being cut off is read before it is replaced. Once
            // onFinished points at the new clip, Update would never fire the old one.
            Action stopped = voice.onFinished;
            voice.source.Stop();
            voice.source.clip = clip;
            voice.source.loop = loop;
            voice.volume = volume;
            voice.onFinished = onFinished;
            // Example: a volume of 0.8 on a track at 0.5 gives the source 0.4.
            voice.source.volume = volume * track.volume;
            voice.source.Play();

            // the clip this one replaces has stopped
            if (stopped != null)
                stopped();
        }

        public void Fade(string name, float from, float to, float time, float delay, bool stopWhenFaded)
        {
            Track track = Get(name);
            track.fading = true;
            track.stopWhenFaded = stopWhenFaded;
            track.fadeFrom = from;
            track.fadeTo = to;
            track.fadeTime = time;
            track.fadeDelay = delay;
            track.fadeElapsed = 0;
            // The track jumps to the starting volume at once, even while the delay is still
            // running.
            SetVolume(track, from);
            // A fade with no delay and no time finishes here without waiting a frame. Step with 0
            // seconds gives t = 1, sets the target volume and stops the voices if asked.
            if (delay <= 0 && time <= 0)
                Step(track, 0);
        }

        void Update()
        {
            // Callbacks are collected and run after the loop, because one may call PlayClip. Get
            // adding a track would then change the dictionary while it is being enumerated.
            List<Action> finished = new List<Action>();
            foreach (Track track in tracks.Values)
            {
                Step(track, Time.deltaTime);

                foreach (Voice voice in track.voices)
                {
                    if (voice.onFinished != null && !voice.source.isPlaying)
                    {
                        finished.Add(voice.onFinished);
                        // Cleared so that each callback fires only once.
                        voice.onFinished = null;
                    }
                }
            }
            finished.ForEach(f => f());
        }

        void Step(Track track, float deltaTime)
        {
            if (!track.fading)
                return;

            // The delay counts down first. The frame that ends the delay also adds its whole
            // deltaTime to the elapsed time.
            if (track.fadeDelay > 0)
            {
                track.fadeDelay -= deltaTime;
                if (track.fadeDelay > 0)
                    return;
            }

            track.fadeElapsed += deltaTime;
            // Example: a fade from 1 to 0 over 2 seconds gives t = 0.25 and volume 0.75 at 0.5
            // seconds in. With no time, t is 1 at once.
            float t = track.fadeTime > 0 ? Mathf.Clamp01(track.fadeElapsed / track.fadeTime) : 1;
            SetVolume(track, Mathf.Lerp(track.fadeFrom, track.fadeTo, t));
            if (t < 1)
                return;

            track.fading = false;
            // Stopping the sources leaves onFinished set, so Update fires those callbacks on its
            // next pass.
            if (track.stopWhenFaded)
                track.voices.ForEach(v => v.source.Stop());
        }

        void SetVolume(Track track, float volume)
        {
            track.volume = volume;
            foreach (Voice voice in track.voices)
                voice.source.volume = voice.volume * volume;
        }
    }
}
