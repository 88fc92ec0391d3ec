using UnityEngine.UI;
using I2.Loc;

public class TextPanelManager : HamburgerPanel
{
    /// <summary>
    /// The value names are part of the translation keys, so renaming one breaks its texts.
    /// </summary>
    public enum TextPage { About, Conditions, Rules }

    public Text content;

    /// shows the page's translated header ("TextPanel/{page}/Header") and text ("TextPanel/{page}")
    public void OpenPanel(TextPage page)
    {
        Open("TextPanel/" + page + "/Header");

        content.text = LocalizationManager.GetTranslation("TextPanel/" + page);
    }
}
