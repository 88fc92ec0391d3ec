/*
 * Fills the in-game player panel. In multiplayer it shows both players' names and avatars; when a
 * round exists it also shows each player's boosters, plus the opponent's score once their round
 * has ended. In single player it hides the opponent panel and shows only the local player from the
 * backend. Afterwards the local score follows the running total of each non-double word
 * submission. The handler is subscribed in Awake, the panel is filled in Start, and the handler is
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LetrzBackend;

public class PlayersVisuals : MonoBehaviour
{
    [Header("Player data")]
    public GameObject myContainer;
    public GameObject theirContainer;
    public AvatarController myImage;
    public AvatarController theirImage;
    public Text playerScore;
    public Text otherScore;
    public Text playerName;
    public Text otherName;
    public Avatars avatars;

    [Header("Boosters")]
    public BoosterToggle[] myBoostersVisuals;
    public BoosterToggle[] otherBoostersVisuals;
    BackendBoosterTypes[] myBoosters;
    BackendBoosterTypes[] otherBoosters;

    void Awake()
    {
        GameManager.OnSubmitWord += OnSubmitWord;
    }

    void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        GameManager.OnSubmitWord -= OnSubmitWord;
    }

    void Init()
    {
        // The local score starts at 0; the opponent's shows a localized placeholder until a score
        // is known.
        playerScore.text = 0.ToString();
        otherScore.text = LocalizationManager.GetTranslation("GameRound/Players/Score/NoScore");

        if (BackendGameModesUtils.IsMultiplayer(LetrzPersistentData.Instance.GameMode))
        {
            BackendMatch m = LetrzPersistentData.Instance.MultiplayerMatch;
            UpdateMyPlayerData(m.MyPlayer);

            otherName.text = m.OtherPlayer.DisplayName;
            // A missing or empty display name falls back to the localized guest label;
            // UpdateMyPlayerData does the same for the local player.
            if (string.IsNullOrEmpty(otherName.text))
            {
                otherName.text = LocalizationManager.GetTranslation("ProfileMenu/Guest");
            }

            theirImage.UserData = m.OtherPlayer;

            // With no current round, myBoosters and otherBoosters stay null and every booster icon
            // remains hidden.
            if (LetrzPersistentData.Instance.MultiplayerMatch.CurrentRound != null)
            {
                myBoosters = LetrzPersistentData.Instance.MultiplayerMatch.MyPlayerCurrentRoundData.Boosters;
                otherBoosters = LetrzPersistentData.Instance.MultiplayerMatch.OtherPlayerCurrentRoundData.Boosters;

                // A non-null EndDateTime is taken to mean the round has ended; the score shown
                // comes from the current round's data.
                if (LetrzPersistentData.Instance.MultiplayerMatch.OtherPlayerCurrentRoundData.EndDateTime != null)
                {
                    //if they have completed their round, give them the previous score from previous round.
                    otherScore.text = LetrzPersistentData.Instance.MultiplayerMatch.OtherPlayerCurrentRoundData.Score.ToString();
                }
            }
        }
        else
        {
            theirContainer.SetActive(false);
            // In single player the booster arrays are never assigned, so all booster icons stay
            // hidden.
            UpdateMyPlayerData(Backend.Instance.Player);
        }

        // All icons are hidden first, then each owned type reveals every toggle of that type.
        // Types with no toggle are ignored, and duplicate entries change nothing.
        for (int i = 0; i < myBoostersVisuals.Length; i++)
        {
            myBoostersVisuals[i].gameObject.SetActive(false);
        }

        if (myBoosters != null)
        {
            for (int i = 0; i < myBoosters.Length; i++)
            {
                for (int j = 0; j < myBoostersVisuals.Length; j++)
                {
                    if (myBoosters[i] == myBoostersVisuals[j].type)
                    {
                        myBoostersVisuals[j].gameObject.SetActive(true);
                    }
                }
            }
        }

        // The opponent's icons follow the same hide-then-reveal pass.
        for (int i = 0; i < otherBoostersVisuals.Length; i++)
        {
            otherBoostersVisuals[i].gameObject.SetActive(false);
        }

        if (otherBoosters != null)
        {
            for (int i = 0; i < otherBoosters.Length; i++)
            {
                for (int j = 0; j < otherBoostersVisuals.Length; j++)
                {
                    if (otherBoosters[i] == otherBoostersVisuals[j].type)
                    {
                        otherBoostersVisuals[j].gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void UpdateMyPlayerData(BackendUserData myPlayer)
    {
        playerName.text = myPlayer.DisplayName;

        if (string.IsNullOrEmpty(playerName.text))
        {
            playerName.text = LocalizationManager.GetTranslation("ProfileMenu/Guest");
        }

        // The avatar controller is given the whole user record, not just an image.
        myImage.UserData = myPlayer;
    }

    void OnSubmitWord(int startIndex, int length, int scoreWord, int scoreTotal, bool doubleWord)
    {
        // Double-word submissions are skipped; otherwise the label shows scoreTotal, the running
        // total, not the single word's score.
        if (!doubleWord)
        {
            playerScore.text = scoreTotal.ToString();
        }
    }
}
