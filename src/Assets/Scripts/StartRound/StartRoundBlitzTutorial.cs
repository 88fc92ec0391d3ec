/*
 * Plays a looping, scripted Blitz demo. After a delay it resets score, clock and progress bar,
 * counts the clock down once per second in its own coroutine, and at a fixed interval adds four
 * preset fractions of the level-up score. The first time the bar reaches full, it shows the
 * level-up bonus. Each pass then waits and restarts through StartTutorial, which stops all running
 * coroutines, the old clock included, first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StartRoundBlitzTutorial : MonoBehaviour
{

    #region Inspector Interface
    [Header("References")]
    public BlitzProgressBar progressBar;

    public BlitzLevelUpSeconds levelUpSeconds;

    public Text score, clock;

    [Header("Timings")]
    public float startDelay;
    public float wordPlaceInterval, replayDelay;

    #endregion

    #region Working Variables
    private float[] levelProgressIncreases;
    private LetrzBackend.Backend.GameSettings.BlitzSingleplayerSettings settings;
    private float secondsOnTheClock;

    #endregion

    #region Interface Methods
    private void Start()
    {
        settings = LetrzBackend.Backend.Instance.Settings.BlitzSingleplayer;
        ResetTutorial();
        // Cumulative progress is 0.21, 0.64, 0.95 and then 1.28, so the level-up appears on the
        // fourth step.
        levelProgressIncreases = new float[] { 0.21f, 0.43f, 0.31f, 0.33f };
        StartTutorial(startDelay);
    }

    private void ResetTutorial()
    {
        score.text = 0.ToString();
        clock.text = settings.GAME_TIME_SECONDS.ToString();

        progressBar.ResetProgress();
    }

    #endregion

    #region Internal Methods

    private void StartTutorial(float delay)
    {
        StopAllCoroutines();
        StartCoroutine(RunTutorial(delay));
    }

    private IEnumerator RunTutorial(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The clock starts before the reset, but RunClock sets secondsOnTheClock to the game time
        // itself.
        StartCoroutine(RunClock());

        ResetTutorial();
        yield return new WaitForSeconds(wordPlaceInterval);

        bool levelUpShown = false;
        int totalScore = 0;
        int scoreToLevelUp = settings.LEVEL_UP_SCORE;
        for (int i = 0; i < levelProgressIncreases.Length; i++)
        {
            // Truncated to an int; with a LEVEL_UP_SCORE of 1000 the steps add 210, 430, 310 and
            // 330, for a total of 1280.
            int score = (int)(scoreToLevelUp * levelProgressIncreases[i]);
            totalScore += score;
            this.score.text = totalScore.ToString();
            progressBar.TargetProgress += levelProgressIncreases[i];
            if (progressBar.TargetProgress >= 1 && !levelUpShown)
            {
                levelUpShown = true;
                levelUpSeconds.ShowLevelUp(settings.LEVEL_UP_SECONDS);
                secondsOnTheClock += settings.LEVEL_UP_SECONDS;
                clock.text = secondsOnTheClock.ToString("00");
            }
            yield return new WaitForSeconds(wordPlaceInterval);
        }

        // When the bonus raised the clock above the starting time, the replay waits until the
        // countdown brings it back down; otherwise it waits a fixed replayDelay.
        if (secondsOnTheClock > settings.GAME_TIME_SECONDS)
        {
            while (secondsOnTheClock > settings.GAME_TIME_SECONDS)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(replayDelay);
        }

        StartTutorial(0f);
    }

    private IEnumerator RunClock()
    {
        secondsOnTheClock = settings.GAME_TIME_SECONDS;
        while (secondsOnTheClock > 0)
        {
            clock.text = secondsOnTheClock.ToString("00");
            yield return new WaitForSeconds(1f);
            // The value drops after each one-second wait, so every number stays shown for a
            // second, and the loop ends at 0.
            secondsOnTheClock--;
        }
    }

    #endregion
}
