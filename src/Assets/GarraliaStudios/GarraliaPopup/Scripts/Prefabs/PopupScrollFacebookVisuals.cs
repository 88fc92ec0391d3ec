/*
 * Popup variant that draws PopupScrollFacebookItem entries with the Facebook row prefab and hands
 * every other item to the base scroll popup. Clicking a Facebook row runs the item's OnSelected
 * and plays the click sound, without calling the base OnButtonClick. RefreshItems re-runs every
 * Facebook row's UpdateVisuals so a changed friend list shows up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupScrollFacebookVisuals : PopupScrollVisuals
{
    [Header("Facebook")]
    public PopupScrollFacebookItemVisuals facebookItemPrefab;

    protected override void Awake()
    {
        base.Awake();

        // The template is hidden so it never appears as a row; each clone is activated explicitly.
        facebookItemPrefab.gameObject.SetActive(false);
    }

    protected override void HandlePopupButton(PopupScrollItem item, int currentButtons)
    {
        if (item is PopupScrollFacebookItem)
        {
            PopupScrollFacebookItemVisuals popupFacebookItemVisuals = Instantiate(facebookItemPrefab);
            popupFacebookItemVisuals.transform.SetParent(scrollItemsContainer);
            // SetParent keeps the world scale, so the template's local scale is copied back.
            popupFacebookItemVisuals.transform.localScale = facebookItemPrefab.transform.localScale;
            popupFacebookItemVisuals.gameObject.SetActive(true);
            // Stripes follow the same block-local numbering as base buttons: button 1 gets IsEven
            // true, button 2 gets false.
            popupFacebookItemVisuals.IsEven = !((currentButtons % 2) == 0);
            popupFacebookItemVisuals.ItemData = item;
            var tempItem = (PopupScrollButton)item;
            popupFacebookItemVisuals.OnClicked += delegate
            {
                if (tempItem.OnSelected != null)
                    tempItem.OnSelected();

                GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
            };
        }
        else
            base.HandlePopupButton(item, currentButtons);
    }

    /// <summary>
    /// Call this after the friend list changes, so that added state and colours are evaluated
    /// again. Headers and dividers lack the component and are skipped.
    /// </summary>
    public void RefreshItems()
    {
        // reassign item data so every item updates its visuals
        PopupScrollFacebookItemVisuals popupFacebookItemVisuals = null;
        foreach (Transform child in scrollItemsContainer)
        {
            popupFacebookItemVisuals = child.GetComponent<PopupScrollFacebookItemVisuals>();
            if (popupFacebookItemVisuals && popupFacebookItemVisuals.ItemData != null)
                popupFacebookItemVisuals.ItemData = popupFacebookItemVisuals.ItemData;
        }
    }

    public void Button_Invite()
    {
        FacebookUtility.Share(null);
    }
}
