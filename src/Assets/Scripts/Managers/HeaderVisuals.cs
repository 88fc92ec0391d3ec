/*
 * Runs the header bar. Awake wires its one back button and the shop button to HeaderManager.
 * UpdateSettings applies a HeaderSettings: the label, which icon shows, and whether coins show.
 * Update copies the player's coin count into the header each frame while the coin area is visible.
 */
using UnityEngine;
using UnityEngine.UI;

using LetrzBackend;

public enum HeaderIconsTypes
{
    None = 0,
    Back,
    Hamburger
}

public class HeaderVisuals : MonoBehaviour
{
    public Text label;

    [Space(8)]
    public Button backButton;
    public GameObject backIcon;
    public GameObject hamburgerIcon;

    [Space(8)]
    public GameObject currencyContainer;
    public Text currencyText;
    public Button shopButton;

    void Awake()
    {
        // the back and the hamburger icon sit on the same button; the scene's handlers decide what it does
        backButton.onClick.AddListener(HeaderManager.NavigateBack);
        shopButton.onClick.AddListener(HeaderManager.ShowShop);
    }

    public void UpdateSettings(HeaderSettings settings)
    {
        label.text = settings.Label;

        // Icon None hides the whole button. Back or Hamburger shows the button with only that icon
        // active.
        backButton.gameObject.SetActive(settings.Icon != HeaderIconsTypes.None);
        backIcon.SetActive(settings.Icon == HeaderIconsTypes.Back);
        hamburgerIcon.SetActive(settings.Icon == HeaderIconsTypes.Hamburger);

        currencyContainer.SetActive(settings.currency);
    }

    void Update()
    {
        // Until BackendPlayer has an instance with a coin value, the text keeps its previous
        // content.
        if (currencyContainer.activeSelf && BackendPlayer.Instance != null && BackendPlayer.Instance.Coins != null)
            currencyText.text = ((int)BackendPlayer.Instance.Coins).ToString();
    }
}
