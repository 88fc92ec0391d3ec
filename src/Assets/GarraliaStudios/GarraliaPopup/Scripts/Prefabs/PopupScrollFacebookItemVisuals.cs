/*
 * Row view for a Facebook friend candidate. Setting ItemData runs UpdateVisuals, which fills the
 * avatar and the secondary name. It then asks the player's friend list whether this user is
 * already a friend. SetAddStatus turns that answer into row colours, the add or added icon sets,
 * and whether the select button can be pressed.
 */
using LetrzBackend;
using UnityEngine;
using UnityEngine.UI;

public class PopupScrollFacebookItemVisuals : PopupScrollButtonVisuals
{
    public AvatarController avatar;
    [Space(8f)]
    public Text subNameText;
    public Button selectButton;
    [Space(8f)]
    public Color addedColorEven;
    public Color addedColorOdd;
    [Space(8f)]
    public Graphic[] coloredVisuals;
    [Space(8f)]
    public GameObject[] addVisuals;
    public GameObject[] addedVisuals;

    #region Visual Methods

    protected override void UpdateVisuals()
    {
        base.UpdateVisuals();

        // ItemData must be a PopupScrollFacebookItem; for any other item the as-cast yields null
        // and this line throws NullReferenceException.
        BackendFacebookUserData data = (ItemData as PopupScrollFacebookItem).FacebookUserData;
        if (Debug.isDebugBuild)
            Debug.Log("Updating visuals: " + data.ID);

        avatar.UserData = data;
        subNameText.text = data.DisplayName;
        // A user counts as added when the friend list finds an entry with the same ID.
        SetAddStatus(BackendPlayer.Instance.Friends.GetFriendWithID(data.ID) != null);
    }

    #endregion Visual Methods

    public void SetAddStatus(bool added)
    {
        if (Debug.isDebugBuild)
            Debug.Log("added: " + added);

        for (int i = 0; i < coloredVisuals.Length; i++)
        {
            if (coloredVisuals[i])
            {
                // Reuses the base striping: each non-null visual in turn becomes coloredGraphic,
                // and reassigning IsEven paints it with the even or odd colour. When added, the
                // added colour then overrides it. After the loop, coloredGraphic points at the
                // last non-null entry.
                coloredGraphic = coloredVisuals[i];
                IsEven = IsEven;
                if (added)
                {
                    if (IsEven)
                    {
                        coloredVisuals[i].color = addedColorEven;
                    }
                    else
                    {
                        coloredVisuals[i].color = addedColorOdd;
                    }
                }
            }
        }

        // addVisuals and addedVisuals toggle in opposite directions, so exactly one of the two
        // sets shows for a given status.
        for (int i = 0; i < addVisuals.Length; i++)
        {
            if (addVisuals[i])
            {
                addVisuals[i].SetActive(!added);
            }
        }

        for (int i = 0; i < addedVisuals.Length; i++)
        {
            if (addedVisuals[i])
            {
                addedVisuals[i].SetActive(added);
            }
        }

        // A user who is already added cannot be selected again.
        selectButton.interactable = !added;
    }
}
