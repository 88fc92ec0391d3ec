/*
 * Lets the player pick two letters on two scrollers and keeps the letter each scroller last
 * snapped to. On continue it writes that pair into StartRoundManager's shared start-turn
 * parameters before handing control back. At Start both scrollers snap to the letters those
 * parameters already hold, which fires their selection events and fills both properties.
 */
using UnityEngine;

public class StartRoundSelectLettersManager : IStartRoundGameModeManager
{
    public StartRoundSelectLettersVisuals visuals;

    [Space(8)]
    public StartRoundManager startRoundManager;

    public string SelectedLetter1 { get; private set; }
    public string SelectedLetter2 { get; private set; }

    public SelectLetterLettersScroller letterScroller1;
    public SelectLetterLettersScroller letterScroller2;

    void Awake()
    {
        letterScroller1.OnLetterSelected += letter => SelectedLetter1 = letter;
        letterScroller2.OnLetterSelected += letter => SelectedLetter2 = letter;
    }

    void Start()
    {
        letterScroller1.SnapToCharacter(startRoundManager.multiplayerStartTurnParams.Letters[0]);
        letterScroller2.SnapToCharacter(startRoundManager.multiplayerStartTurnParams.Letters[1]);
    }

    public override bool IsValid()
    {
        var match = LetrzPersistentData.Instance.MultiplayerMatch;

        // Once the opponent's current-round data carries an end time, the picker is refused, and
        // StartRoundManager then skips straight to the booster panel.
        if (match.OtherPlayerCurrentRoundData != null && match.OtherPlayerCurrentRoundData.EndDateTime != null)
            return false;

        return base.IsValid();
    }

    public override void ButtonContinue()
    {
        startRoundManager.multiplayerStartTurnParams.Letters = new string[] { SelectedLetter1, SelectedLetter2 };

        base.ButtonContinue();
    }
}
