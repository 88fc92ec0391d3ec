using UnityEngine;
using I2.Loc;

/// A panel the hamburger menu opens over the main menu: it shows its header, closes on the header's back and then
/// tells the menu (OnClosed).
public abstract class HamburgerPanel : MonoBehaviour
{
    public event System.Action OnClosed;

    protected void Open(string headerTerm)
    {
        gameObject.SetActive(true);
        HeaderManager.UpdateSettings(new HeaderSettings(LocalizationManager.GetTranslation(headerTerm)));
        // Removing first keeps a single subscription when Open runs again while the panel is open.
        HeaderManager.OnBack -= ClosePanel;
        HeaderManager.OnBack += ClosePanel;
    }

    void OnDestroy()
    {
        HeaderManager.OnBack -= ClosePanel;
    }

    public bool ClosePanel()
    {
        // Unsubscribes before hiding, so later back presses no longer reach this panel.
        HeaderManager.OnBack -= ClosePanel;
        gameObject.SetActive(false);
        if (OnClosed != null) OnClosed();
        return true;
    }
}
