/*
 * Shows a "+N seconds" badge when the player levels up. ShowLevelUp resets the container to
 * invisible and tiny, then a coroutine scales it in, fades it in, counts the label up from 0 to
 * the rounded bonus, holds it, and fades it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlitzLevelUpSeconds : MonoBehaviour
{
    [Header("Level up")]
    public CanvasGroup secondsContainer;
    public Text secondsLabel;

    private float levelUpSeconds;

    private void Awake()
    {
        // The badge stays hidden until the first level-up.
        secondsContainer.gameObject.SetActive(false);
    }

    public void ShowLevelUp(float secondsAdded)
    {
        // A bonus of zero or less shows nothing.
        if(secondsAdded > 0.0f)
        {
            levelUpSeconds = secondsAdded;

            secondsContainer.gameObject.SetActive(true);
            secondsContainer.alpha = 0.0f;
            secondsContainer.transform.localScale = Vector3.one * 0.01f;

            // Stopping the previous coroutine cancels its pending fade-out, so it cannot hide a
            // newly started badge.
            StopAllCoroutines();
            StartCoroutine(RunLevelUpAnimation());
        }
    }

    private System.Collections.IEnumerator RunLevelUpAnimation()
    {
        iTween.ScaleTo(secondsContainer.gameObject, iTween.Hash(
             "time", 0.3f,
             "scale", Vector3.one,
             "islocal", true,
             "easetype", iTween.EaseType.easeOutBack
        ));

        iTween.ValueTo(gameObject, iTween.Hash(
            "time", 0.15f,
            "from", 0.0f,
            "to", 1.0f,
            "onupdate", nameof(UpdateSecondsAlpha),
            "easetype", iTween.EaseType.linear
        ));

        iTween.ValueTo(gameObject, iTween.Hash(
            "time", 0.8f,
            "from", 0.0f,
            "to", 1.0f,
            "onupdate", nameof(UpdateSecondsLabel),
            "easetype", iTween.EaseType.easeOutQuad
        ));

        // The 1.25 s hold outlasts the 0.8 s count-up, so the label shows the final value before
        // the fade-out begins.
        yield return new WaitForSeconds(1.25f);

        iTween.ValueTo(gameObject, iTween.Hash(
            "time", 0.15f,
            "from", 1.0f,
            "to", 0.0f,
            "onupdate", nameof(UpdateSecondsAlpha),
            "easetype", iTween.EaseType.linear
        ));
    }

    private void UpdateSecondsLabel(float p)
    {
        // p runs from 0 to 1. With a bonus of 6, p = 0.5 shows "+3" and p = 1 shows "+6".
        secondsLabel.text = "+" + Mathf.RoundToInt(p * levelUpSeconds);
    }

    private void UpdateSecondsAlpha(float alpha)
    {
        secondsContainer.alpha = alpha;
    }
}
