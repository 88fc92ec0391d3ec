using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class ResultsController : MonoBehaviour
{
    /// the results screen (its visuals read this controller when enabled)
    public GameObject visuals;

    /// term for the header while the results are shown
    [TermsPopup("")]
    public string headerTerm;

    /// called when the player continues from these results
    public event System.Action<ResultsController> OnContinue;

    /// is the round over (results to show), known before the visuals are enabled
    public bool RoundOver { get; private set; }

    public bool WaitingForOpponent { get { return !RoundOver; } }

    public virtual void Activate(BackendMatch.SubmitTurnResult submitTurnResult = null)
    {
        // without a submitted turn the match tells if there are results to see
        var match = LetrzPersistentData.Instance.MultiplayerMatch;
        RoundOver = submitTurnResult != null ? submitTurnResult.RoundOver :
            match.CheckIfPlayerShouldSeeRoundResults(match.MyPlayer) || match.CheckIfPlayerShouldSeeMatchResults(match.MyPlayer);

        UpdateHeader();
        visuals.SetActive(true);
    }

    public void Deactivate()
    {
        visuals.SetActive(false);
    }

    /// call this from the interface button
    public void Continue()
    {
        if (OnContinue != null) OnContinue(this);
    }

    protected void UpdateHeader()
    {
        HeaderManager.UpdateSettings(new HeaderSettings()
        {
            currency = false,
            Label = string.IsNullOrEmpty(headerTerm) ? null : LocalizationManager.GetTranslation(headerTerm),
            Icon = HeaderIconsTypes.Back
        });
    }
}
