using UnityEngine;
using LetrzBackend;
using I2.Loc;
using GarraliaAudioManager;

/// <summary>
/// A MonoBehaviour base class, not an interface. This lets EndRoundManager find it with
/// GetComponentsInChildren and reach its gameObject.
/// </summary>
public class IEndRoundGameModeManager : MonoBehaviour
{
    /// is the game mode configured for this game (multiple ones can be in the hierarchy but only the one matching the played game mode will be taken into account)
    public BackendGameModes gameMode;
    /// called when the player continues his game after the end of it
    public event System.Action OnContinue;

    /// is the mode currently valid (if the mode has specific conditions it should manage it here)
    public virtual bool IsValid()
    {
        return true;
    }

    /// call this from the interface button
    public virtual void ButtonContinue()
    {
        if (OnContinue != null) OnContinue();
    }

    #region unity
    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable() 
    {
    }


    protected virtual void OnDestroy()
    {
        // Dropping subscribers releases the closures EndRoundManager registered.
        OnContinue = null;
    }
    #endregion
}
