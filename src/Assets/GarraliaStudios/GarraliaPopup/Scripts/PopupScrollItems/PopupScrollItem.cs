/// <summary>
/// Data for one popup row: label text and an optional icon, where null means no icon.
/// </summary>
public abstract class PopupScrollItem
{
    public Icons.IconTypes? IconType;
    public string Label;

    public PopupScrollItem(string label, Icons.IconTypes? iconType = null)
    {
        Label = label;
        IconType = iconType;
    }
}
