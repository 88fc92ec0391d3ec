/*
 * Row view for a popup header, and the base for button rows. Assigning ItemData always calls the
 * virtual UpdateVisuals, so subclasses extend the redraw, and re-assigning the same item acts as a
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupScrollHeaderVisuals : MonoBehaviour
{
    PopupScrollItem itemData;
    public GameObject iconHolder;
    public Image icon;
    public Text label;

    #region Properties

    public PopupScrollItem ItemData
    {
        get
        {
            return itemData;
        }
        set
        {
            itemData = value;
            UpdateVisuals();
        }
    }

    #endregion Properties
    #region Visual Methods

    /// <summary>
    /// ItemData must be non-null. The icon shows only when the item has an icon type and Icons
    /// returns a sprite for it. The label is left-aligned beside a visible icon and centred
    /// otherwise. Without an iconHolder, only the label is set.
    /// </summary>
    protected virtual void UpdateVisuals()
    {
        label.text = ItemData.Label;

        if (iconHolder != null)
        {
            iconHolder.SetActive(ItemData.IconType != null);

            // activeSelf reflects the SetActive call just above, so the nullable cast below runs
            // only when IconType has a value.
            if (iconHolder.activeSelf)
            {
                icon.sprite = Icons.Instance.GetIcon((Icons.IconTypes)ItemData.IconType);
                iconHolder.SetActive((icon.sprite != null));
            }

            if (iconHolder.activeSelf)
            {
                label.alignment = TextAnchor.MiddleLeft;
            }
            else
            {
                label.alignment = TextAnchor.MiddleCenter;
            }
        }
    }

    #endregion Visual Methods
}
