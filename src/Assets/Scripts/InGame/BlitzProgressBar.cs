/*
 * Moves a fill toward TargetProgress at fillSpeed units per second. The integer part of a progress
 * value counts completed bars and the fractional part is the visible fill; a second preview fill
 * marks where the target lies.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlitzProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image progressFill;

    [SerializeField]
    private Image progressFillPreview;

    [SerializeField]
    private float fillSpeed = 0.5f;

    public float CurrentProgress { get; private set; }
    public float TargetProgress { get; set; }

    private void Awake()
    {
        ResetProgress();
    }

    public void ResetProgress()
    {
        TargetProgress = 0.0f;
        CurrentProgress = 0.0f;

        UpdateFills();
    }

    private void Update()
    {
        // Progress only moves forward. If TargetProgress is set below CurrentProgress, the bar
        // stays put until the target passes it again or ResetProgress sets both to zero.
        if(CurrentProgress < TargetProgress)
        {
            CurrentProgress = Mathf.Min(CurrentProgress + fillSpeed * Time.deltaTime, TargetProgress);
            UpdateFills();
        }
    }

    private void UpdateFills()
    {
        // For example, 2.35 shows a fill of 0.35.
        float fraction = CurrentProgress % 1.0f;
        progressFill.fillAmount = fraction;

        float previewFraction = TargetProgress % 1.0f;

        // The target has wrapped into the next bar while the fill has not. For example, current
        // 1.9 and target 2.1 give 0.1 < 0.9, so the preview shows a full bar.
        if(previewFraction < fraction)
        {
            previewFraction = 1.0f;
        }

        progressFillPreview.fillAmount = previewFraction;
    }
}
