/*
 * Runs level progression for the blitz single-player mode. When active, it listens for submitted
 * words and adds the score of each non-double word toward a threshold. Each time the total crosses
 * that threshold, it raises Level, adds bonus seconds to the game manager's clock and to the
 * end-game play time, and then rescales both the threshold and the bonus within configured bounds.
 * Visual components observe Level and LevelProgress, which are created in Awake in every mode and
 * disposed in OnDestroy.
 */
using UnityEngine;
using LetrzBackend;
using static LetrzBackend.Backend.GameSettings;

public class BlitzGameManager : MonoBehaviour
{
    public GameManager gameManager;

    public ManagedInt Level;
    public ManagedFloat LevelProgress;

    public float LevelUpCurrentScore { get; private set; }
    public float LevelUpScore { get; private set; }
    public float LevelUpSeconds { get; private set; }

    private BlitzSingleplayerSettings settings;

    private void Awake()
    {
        // The component disables itself outside blitz single-player, but the code below still
        // creates Level and LevelProgress and reads the settings in every mode.
        enabled = LetrzPersistentData.Instance.GameMode == BackendGameModes.BlitzSingleplayer;

        if(enabled)
        {
            GameManager.OnSubmitWord += HandleGameManagerOnSubmitWord;

            // The float setting is truncated to whole seconds.
            gameManager.RoundLength = (int)Backend.Instance.Settings.BlitzSingleplayer.GAME_TIME_SECONDS;

            // Play time starts at the round length; HandleBlitzLevelUp adds each bonus to it
            // later.
            LetrzPersistentData.Instance.SingleplayerEndGameParameters = new BackendSingleplayerGame.EndGameParameters(gameManager.RoundLength);
        }

        Level = new ManagedInt();
        LevelProgress = new ManagedFloat();
        settings = Backend.Instance.Settings.BlitzSingleplayer;

        LevelUpScore = settings.LEVEL_UP_SCORE;
        LevelUpSeconds = settings.LEVEL_UP_SECONDS;
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added is a no-op for a C# event, so this is harmless
        // when the component was disabled in Awake.
        GameManager.OnSubmitWord -= HandleGameManagerOnSubmitWord;

        if(Level != null)
        {
            Level.Dispose();
        }

        Level = null;

        if(LevelProgress != null)
        {
            LevelProgress.Dispose();
        }

        LevelProgress = null;
    }

    private void HandleGameManagerOnSubmitWord(int startIndex, int length, int scoreWord, int scoreTotal, bool doubleWord)
    {
        if(!doubleWord)
        {
            LevelUpCurrentScore += scoreWord;

            // This is a loop rather than an if, so one high-scoring word can cross several
            // thresholds. Example: with threshold 10 and multiplier 1.5, a score of 30 leaves 20
            // and a threshold of 15, levels up, then leaves 5 and a threshold of 22.5, and levels
            // up again.
            while(LevelUpCurrentScore >= LevelUpScore)
            {
                LevelUpCurrentScore -= LevelUpScore;
                LevelUpScore = Mathf.Clamp(LevelUpScore * settings.LEVEL_UP_SCORE_MULTIPLIER, settings.LEVEL_UP_SCORE_MIN, settings.LEVEL_UP_SCORE_MAX);

                HandleBlitzLevelUp();
            }

            // The remainder over the current threshold, always below 1 after the loop; in the
            // example, 5 / 22.5 gives about 0.22.
            float newLevelProgress = LevelUpCurrentScore / LevelUpScore;

            if(newLevelProgress != LevelProgress.Value)
            {
                LevelProgress.Value = newLevelProgress;
            }
        }
    }

    private void HandleBlitzLevelUp()
    {
        // The clock gets the fractional bonus, but the recorded play time gets only its floored
        // whole seconds.
        gameManager.SecondsRemaining += LevelUpSeconds;
        LetrzPersistentData.Instance.SingleplayerEndGameParameters.PlayTimeInSeconds += Mathf.FloorToInt(LevelUpSeconds);
        Level.Value++;

        // The bonus is rescaled only after it has been applied and Level has changed, so the next
        // level-up grants the new amount.
        LevelUpSeconds = Mathf.Clamp(LevelUpSeconds * settings.LEVEL_UP_SECONDS_MULTIPLIER, settings.LEVEL_UP_SECONDS_MIN, settings.LEVEL_UP_SECONDS_MAX);
    }
}
