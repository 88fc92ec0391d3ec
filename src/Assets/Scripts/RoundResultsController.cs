using UnityEngine;
using I2.Loc;

public class RoundResultsController : ResultsController
{
    /// term for the header while the opponent is playing its turn  
    [TermsPopup("")]
    public string waitingHeaderTerm;


    /// <summary>
    /// Runs after base.Activate. While WaitingForOpponent is true it replaces headerTerm and
    /// redraws the header.
    /// </summary>
    public override void Activate(LetrzBackend.BackendMatch.SubmitTurnResult submitTurnResult = null)
    {
        base.Activate(submitTurnResult);
        if (WaitingForOpponent)
        {
            // override the terms with the proper ones
            headerTerm = waitingHeaderTerm;
            UpdateHeader();
        }
    }
}
