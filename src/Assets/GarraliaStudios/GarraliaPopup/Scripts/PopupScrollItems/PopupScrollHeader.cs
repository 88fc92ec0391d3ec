/// <summary>
/// Item that FillPopup draws as a header row, which starts a new block.
/// </summary>
public class PopupScrollHeader : PopupScrollItem
{
    public PopupScrollHeader(string label, Icons.IconTypes? iconType = null) : base(label, iconType)
    {
    }
}
