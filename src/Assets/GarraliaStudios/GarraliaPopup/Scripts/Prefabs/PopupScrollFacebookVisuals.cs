using UnityEngine;
using UnityEngine.UI;

public class PopupScrollFacebookVisuals : PopupScrollVisuals
{
    [Header("Facebook")]
    public PopupScrollFacebookItemVisuals facebookItemPrefab;

    protected override void Awake()
    {
        base.Awake();

        facebookItemPrefab.gameObject.SetActive(false);
    }

    protected override void HandlePopupButton(PopupScrollItem item, int currentButtons)
    {
        if (item is PopupScrollFacebookItem)
        {
            PopupScrollFacebookItemVisuals popupHeaderVisuals = Instantiate(facebookItemPrefab);
            popupHeaderVisuals.transform.SetParent(scrollItemsContainer);
            popupHeaderVisuals.transform.localScale = facebookItemPrefab.transform.localScale;
            popupHeaderVisuals.gameObject.SetActive(true);
            popupHeaderVisuals.IsEven = !((currentButtons % 2) == 0);
            popupHeaderVisuals.ItemData = item;
            var tempItem = (PopupScrollButton)item;
            popupHeaderVisuals.OnClicked += delegate
            {
                if (tempItem.OnSelected != null)
                    tempItem.OnSelected();

                GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
            };
        }
        else
            base.HandlePopupButton(item, currentButtons);
    }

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
