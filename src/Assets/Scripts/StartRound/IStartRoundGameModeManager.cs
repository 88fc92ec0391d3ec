/*
 * Base component for the start-round screen of a game mode; subclasses override IsValid and
 * ButtonContinue, and ButtonContinue raises OnContinue to signal that the game can start.
 */
using System;
using UnityEngine;

public class IStartRoundGameModeManager : MonoBehaviour
{
    #region Inspector Interface
    public LetrzBackend.BackendGameModes gameMode;

    #endregion

    #region Properties
    //Action to be fired when this mode is complete and game can start
    public event Action OnContinue;

    #endregion

    #region Virtuals
    public virtual bool IsValid()
    {
        return true;
    }

    public virtual void ButtonContinue()
    {
        if (OnContinue != null)
        {
            OnContinue();
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
        // Clearing the event drops every subscriber reference when this object is destroyed.
        OnContinue = null;
    }

    #endregion
}
