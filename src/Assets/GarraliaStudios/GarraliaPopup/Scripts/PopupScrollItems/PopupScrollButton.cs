/*
 * Data for one clickable popup row: a label, an optional icon, and the OnSelected callback that
 * runs when its row is clicked.
 */
using System;

public class PopupScrollButton : PopupScrollItem
{
    public Action OnSelected;

    public PopupScrollButton(string label, Action onSelected) : base(label)
    {
        OnSelected = onSelected;
    }

    public PopupScrollButton(string label, Icons.IconTypes iconType, Action onSelected) : base(label, iconType)
    {
        OnSelected = onSelected;
    }
}
