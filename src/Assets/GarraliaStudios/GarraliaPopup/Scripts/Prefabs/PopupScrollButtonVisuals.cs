/*
 * Clickable popup row view. Setting IsEven recolours coloredGraphic with evenColor or oddColor,
 * and Button_Click raises OnClicked to its subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupScrollButtonVisuals : PopupScrollHeaderVisuals
{
    public Graphic coloredGraphic;
    public Color evenColor;
    public Color oddColor;

    #region Events

    public event Action OnClicked;

    #endregion Events

    bool isEven;
    public bool IsEven
    {
        get
        {
            return isEven;
        }
        // Assigning the same value again still repaints, so a subclass can swap coloredGraphic and
        // then reassign IsEven to colour the new graphic.
        set
        {
            isEven = value;
            if (coloredGraphic)
            {
                coloredGraphic.color = isEven ? evenColor : oddColor;
            }
        }
    }

    public void Button_Click()
    {
        if (OnClicked != null)
            OnClicked();
    }
}
