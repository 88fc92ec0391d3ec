/*
 * Shows the blitz manager's state on screen. Its containers are shown only when the manager is
 * active, and changes to Level and LevelProgress become increments to the progress bar's
 * ever-growing TargetProgress, where each whole unit is one level.
 */
using UnityEngine;
using LetrzBackend;

public class BlitzGameVisuals : MonoBehaviour
{
    public BlitzGameManager manager;
    public GameObject[] visualsContainers;

    [Space(8.0f)]
    public BlitzProgressBar progressBar;
    public BlitzLevelUpSeconds levelUpSeconds;

    private float currentProgress;
    private float previousProgress;

    private void Start()
    {
        // Start runs after Awake, so manager.enabled already reflects the game mode.
        enabled = manager.enabled;

        for(int i = 0; i < visualsContainers.Length; ++i)
        {
            visualsContainers[i].SetActive(enabled);
        }

        if(enabled)
        {
            manager.Level.OnUpdated += HandleBlitzLevelUpdated;
            manager.LevelProgress.OnUpdated += HandleBlitzLevelProgressUpdated;

            HandleBlitzLevelProgressUpdated(0.0f);
            progressBar.TargetProgress = 0.0f;
        }
    }

    private void HandleBlitzLevelProgressUpdated(float value)
    {
        float delta = 0.0f;

        if(value >= previousProgress)
        {
            delta = value - previousProgress;
        }
        else
        {
            // Progress went down, so it wrapped into a new level. Example: from 0.8 to 0.3 adds
            // 0.2 + 0.3 = 0.5.
            delta = 1.0f - previousProgress + value;
        }

        previousProgress = value;
        progressBar.TargetProgress += delta;
    }

    private void HandleBlitzLevelUpdated(int value)
    {
        // Completes the rest of the current unit and restarts measurement at 0. When the manager
        // then reports the new level's progress, for example 0.3, only that 0.3 is added and
        // nothing is counted twice.
        progressBar.TargetProgress += 1.0f - previousProgress;
        previousProgress = 0.0f;
        levelUpSeconds.ShowLevelUp(manager.LevelUpSeconds);
    }
}
