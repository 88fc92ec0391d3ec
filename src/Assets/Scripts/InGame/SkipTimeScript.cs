/*
 * Lets the player hold a clock button to drain the GameManager's remaining seconds at an
 * accelerating rate, then reports how much was skipped. OnPointerDown records the seconds left,
 * tints the clock background red and starts the grow tween. While the button is held, Update
 * subtracts frame time times a multiplier that rises by one every frame. OnPointerUp restores the
 * multiplier, sends an analytics event when more than one second was skipped, turns the background
 * white again and starts the shrink tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

using UnityEngine.Analytics;
using System.Collections.Generic;
using LetrzBackend;
using System.Runtime.CompilerServices;
using GarraliaAudioManager;

public class SkipTimeScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameManager manager;

    public GameObject clockFace;
    public GameObject text;
    public UnityEngine.UI.Image clockBG;

    private Vector3 initialScale;
    private Vector3 initialTextScale;

    public float scaleAmt = 1.25f;
    public float animationTime = 0.4f;

    private bool isHeld = false;
    private float startTime;
    private float skippedTime;

    /// <summary>
    /// Per-frame speed factor for the skip; it is reset to 1 on release, so every hold starts
    /// slowly again.
    /// </summary>
    private float multiplier = 1;

    void Update()
    {
        if (isHeld)
        {
            // Frame time is scaled before the multiplier grows, so the first held frame skips
            // exactly deltaTime; at 60 fps the tenth frame skips 10/60, about 0.17 s.
            float timeToDecrease = Time.deltaTime * multiplier;
            multiplier += 1f;
            // The check happens before the subtraction, so one large step can carry
            // SecondsRemaining below zero, and skippedTime keeps growing after the clock is empty.
            if (manager.SecondsRemaining > 0)
            {
                manager.SecondsRemaining -= timeToDecrease;
            }
            skippedTime += timeToDecrease;
        }
    }

    void Awake()
    {
        // Cached once so that the shrink tween always returns to the resting size, not to a size
        // caught in the middle of a tween.
        initialScale = clockFace.transform.localScale;
        initialTextScale = text.transform.localScale;
    }

    IEnumerator GrowAnimation()
    {
        // Only the clock face's x axis grows, while the text scales evenly on all axes.
        iTween.ScaleTo(clockFace, iTween.Hash("x", initialScale.x * scaleAmt, "time", animationTime, "easetype", iTween.EaseType.easeOutElastic));
        iTween.ScaleTo(text, iTween.Hash("scale", initialTextScale * scaleAmt, "time", animationTime, "easetype", iTween.EaseType.easeOutElastic));

        yield return new WaitForSeconds(animationTime);
    }

    IEnumerator ShrinkAnimation()
    {
        iTween.ScaleTo(clockFace, iTween.Hash("x", initialScale.x , "time", animationTime, "easetype", iTween.EaseType.easeOutBounce));
        iTween.ScaleTo(text, iTween.Hash("scale", initialTextScale, "time", animationTime, "easetype", iTween.EaseType.easeOutBounce));
        yield return new WaitForSeconds(animationTime);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isHeld = true;
        // Seconds left at the moment of the press, compared with the skipped total on release to
        // decide whether the skip used up the whole clock.
        startTime = manager.SecondsRemaining;
        skippedTime = 0f;

        clockBG.color = Color.red;

        StartCoroutine(GrowAnimation());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isHeld = false;
        multiplier = 1;

        // Holds that skip one second or less send no event.
        if (skippedTime > 1)
        {
            // Truncated toward zero, so a skip of 3.9 seconds is reported as 3.
            int skippedSeconds = (int)skippedTime;
            // Counts as a forfeit when the skip reached the seconds that were left at the press;
            // for example, pressing at 20.0 and skipping 20.3.
            bool forfeited = skippedTime >= startTime;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Time", skippedSeconds);
            parameters.Add("Forfeit", forfeited);
            Analytics.CustomEvent("SkippedTime", parameters);

            if (Debug.isDebugBuild)
            Debug.Log("Skipped " + skippedSeconds + " seconds." + (forfeited ? "Forfeited the game." : "Continued the game afterwards."));
        }
        clockBG.color = Color.white;
        StartCoroutine(ShrinkAnimation());
    }


}
