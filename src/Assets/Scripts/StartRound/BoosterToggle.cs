/*
 * On/off button for one booster type on the start-round screen. Init looks up the booster entry
 * for the type and shows its cost and icon. A press flips the state and asks the static
 * onBoosterToggle listener; the flip is undone when the listener refuses or when there is no
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraliaAudioManager;

public class BoosterToggle : MonoBehaviour
{
    public static event BoosterToggles onBoosterToggle;
    public delegate bool BoosterToggles(bool state, Boosters.Booster booster);

    [Header("Booster settings")]
    public Boosters boosters;
    public LetrzBackend.BackendBoosterTypes type;
    private int index;

    private bool state = false;
    public bool State { get { return state; } }

    [Header("Visuals")]
    public GameObject toggleOn;
    public Text value;
    public Image icon;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Init is public, so it can run again after type or boosters change.
        index = boosters.GetBooster(type);

        if (value != null)
            value.text = boosters.boosters[index].cost.ToString();
        icon.sprite = boosters.boosters[index].icon;

        toggleOn.SetActive(state);
    }

    public void Button_ToggleState()
    {
        state = !state;

        bool accepted = false;
        // With several subscribers, only the answer of the last one decides.
        if (onBoosterToggle != null)
            accepted = onBoosterToggle(state, boosters.boosters[index]);

        if (!accepted)
        {
            state = !state;
        }

        toggleOn.SetActive(state);
        AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }
}
