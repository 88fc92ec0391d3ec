/*
 * Plays the splash carousel and tells SplashScreenManager when it is done. It subscribes to
 * onChangeStatus in Awake. Init starts the fade sequence, and Finish sets allowFinish, which the
 * last slide waits on before fading out and raising onFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenVisuals : MonoBehaviour
{
    public delegate void AnimationFinished();
    public static event AnimationFinished onFinished;

    [Header("Carousel")]
    public Carousel[] carousel;
    [Header("Image")]
    public Image carouselPlaceholder;
    public CanvasGroup carouselCanvasGroup;

    [Header("Tween settings")]
    public float tweenSpeed;
    public iTween.EaseType easetype;

    bool allowFinish;

    void Awake()
    {
        // The canvas starts invisible with no sprite, so nothing shows before the first fade-in.
        carouselCanvasGroup.alpha = 0;
        carouselPlaceholder.sprite = null;
        allowFinish = false;

        // Subscribing in Awake comes before the manager's Start, which raises Init.
        SplashScreenManager.onChangeStatus += ChangeStatus;
    }

    void OnDestroy()
    {
        SplashScreenManager.onChangeStatus -= ChangeStatus;
    }

    void ChangeStatus(SplashScreenManager.Status status)
    {
        switch (status)
        {
            case SplashScreenManager.Status.Init:
                PlayCarousel();
                break;

            case SplashScreenManager.Status.Anim:
                break;

            case SplashScreenManager.Status.Finish:

                allowFinish = true;

                break;
        }
    }

    void PlayCarousel()
    {
        StartCoroutine(CarouselAnimation());
    }

    IEnumerator CarouselAnimation()
    {
        for (int i = 0; i < carousel.Length; i++)
        {
            carouselPlaceholder.sprite = carousel[i].image;

            ////Tween in
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "easetype", easetype, "time", tweenSpeed, "onupdate", "UpdateCanvasGroupAlpha"));
            yield return new WaitForSeconds(tweenSpeed);

            // Each slide lasts twice tweenSpeed plus its duration; 0.5 and 2 give 3 seconds.
            yield return new WaitForSeconds(carousel[i].duration);

            // Only the last slide holds until Finish, so a late Finish lengthens that slide
            // instead of repeating any.
            if (i == carousel.Length - 1)
                while (!allowFinish)
                    yield return new WaitForEndOfFrame();

            ////Tween out
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "easetype", easetype, "time", tweenSpeed, "onupdate", "UpdateCanvasGroupAlpha"));
            yield return new WaitForSeconds(tweenSpeed);
        }

        // An empty carousel array reaches this point at once, without waiting for Finish.
        if (onFinished != null)
            onFinished();
    }

    #region Tween methods

    void UpdateCanvasGroupAlpha(float value)
    {
        carouselCanvasGroup.alpha = value;
    }

    #endregion

    [Serializable]
    public class Carousel
    {
        public Sprite image;
        public float duration;
    }
}
