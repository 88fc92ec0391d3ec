using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class TextPanelManager : MonoBehaviour
{
    public enum TextPage { About, Conditions, Rules }

    public event System.Action OnClosed;

    public Text content;

    /// shows the page's translated header ("TextPanel/<page>/Header") and text ("TextPanel/<page>")
    public void OpenPanel(TextPage page)
    {
        gameObject.SetActive(true);
        HeaderManager.UpdateSettings(new HeaderSettings(LocalizationManager.GetTranslation("TextPanel/" + page + "/Header")));
        HeaderManager.OnBack -= ClosePanel;
        HeaderManager.OnBack += ClosePanel;

        content.text = LocalizationManager.GetTranslation("TextPanel/" + page);
    }

    void OnDestroy()
    {
        HeaderManager.OnBack -= ClosePanel;
    }

    public bool ClosePanel()
    {
        HeaderManager.OnBack -= ClosePanel;
        gameObject.SetActive(false);
        if (OnClosed != null) OnClosed();
        return true;
    }
}
