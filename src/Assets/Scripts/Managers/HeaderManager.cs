/*
 * Runs the shared screen header through one static instance. That instance applies label, icon and
 * currency settings through its visuals and routes Back presses through subscribed handlers. The
 * handlers run from the most recently subscribed one backwards, and the first one that returns
 * true consumes the press. When none claims it, the scene switches to MainMenu.
 */
using UnityEngine;
using System;

using I2.Loc;
using GarraliaAudioManager;

[System.Serializable]
public struct HeaderSettings
{
    public string Label;
    public HeaderIconsTypes Icon;
    public bool currency;

    /// <summary>
    /// Defaults to a Back icon with the currency display off.
    /// </summary>
    public HeaderSettings(string Label) : this()
    {
        this.Label = Label;
        Icon = HeaderIconsTypes.Back;
        currency = false;
    }
}

public class HeaderManager : MonoBehaviour
{
    private static HeaderManager instance;

	public  HeaderVisuals visuals;

    public delegate bool BackDelegate();
    /// <summary>
    /// A handler returns true to claim the Back press and stop later handlers and the MainMenu
    /// fallback.
    /// </summary>
    public static event BackDelegate OnBack;

	// Use this for initialization
	void Awake () 
	{
		instance = this;
	}

    public static HeaderManager Instance
    {
        get
        {
            return instance;
        }
    }

    public static bool IsPresent
    {
        get
        {
            return instance != null;
        }
    }

    public static void UpdateSettings(HeaderSettings settings)
	{
		if (instance == null)
		{
			// Falls back to a scene search when settings arrive before this object's Awake has set
			// the instance.
			instance = GameObject.FindObjectOfType<HeaderManager>();
		}

		if (instance != null)
		{
			instance.visuals.UpdateSettings(settings);
		}
	}

    public static void NavigateBack()
	{
		bool handled = FireBackHandlers();
        if (!handled)
            SceneSwitchManager.instance.SceneSwitch("MainMenu");
	}

    private static bool FireBackHandlers()
    {
        if (OnBack != null)
        {
            Delegate[] invocationList = OnBack.GetInvocationList();
            // Walks the list in reverse so later subscribers get first say. A throwing handler is
            // logged and the next one is tried.
            for (int i = invocationList.Length - 1; i >= 0; i--)
            {
                try
                {
                    bool handled = ((BackDelegate)invocationList[i])();
                    if (handled)
                        return true;
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("[HeaderManager.OnBack] Caught exception: " + ex.ToString());
                }
            }
        }

        return false;
    }

    public static void ShowShop()
	{
        PopupManager.instance.CreateStorePopup(LocalizationManager.GetTranslation("Buttons/Close"));
	}
}
