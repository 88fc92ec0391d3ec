/*
 * Builds a scrollable popup. FillPopup walks the item list and clones header, divider and button
 * rows from inactive templates into scrollItemsContainer, then passes the text and bottom-button
 * settings to the base popup fill. Each header opens a block and restarts the button count that
 * sets stripe parity. Subclasses override HandlePopupHeader or HandlePopupButton to change row
 * types. RunUpdateHeights, started first, waits for the layout to settle and then sets the scroll
 * area's min height so the panel stays between the two canvas fractions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupScrollVisuals : PopupVisuals
{
    [Header("Scroll")]
    public ScrollRect scrollRect;
    public LayoutElement scrollRectLayout;
    public RectTransform scrollItemsContainer;
    [Range(0, 1)]
    public float panelMinCanvasHeight;
    /// <summary>
    /// When set, vertical scrolling is turned off once the final min height can hold all the
    /// content.
    /// </summary>
    public bool disableScrollIfFits;

    [Space(8f)]
    public PopupScrollHeaderVisuals scrollHeaderPrefab;
    public PopupScrollButtonVisuals scrollButtonPrefab;
    public GameObject headerBlockDividerPrefab;

    [Space(8f)]
    public GameObject popupHeaderContainer;
    [Range(0, 1)]
    public float panelMaxCanvasHeight = 0.8f;

    #region Customize Popup

    public void FillPopup(string header, string body,
        PopupScrollItem[] items,
        PopupManager.PopupStyle style = PopupManager.PopupStyle.horizontalButtons,
        string buttonA = null, string buttonB = null,
        Action callbackA = null, Action callbackB = null)
    {
        // Started before any row is added. The coroutine records the container's current height
        // and waits for it to change, which the rows added below cause.
        StartCoroutine(RunUpdateHeights());

        // Templates stay inactive so they never show as rows; each clone is activated explicitly.
        scrollHeaderPrefab.gameObject.SetActive(false);
        scrollButtonPrefab.gameObject.SetActive(false);
        headerBlockDividerPrefab.SetActive(false);

        PopupScrollItem currentItem = null;
        int currentButtons = 0;
        int blocks = 0;

        for (int i = 0; i < items.Length; i++)
        {
            currentItem = items[i];

            // Null entries are skipped without touching the block or button counts.
            if (currentItem == null)
                continue;

            // header and button item buttons are handled differently
            if (currentItem is PopupScrollHeader)
            {
                // add block divider between each block and not before or after
                if(blocks > 0)
                {
                    if (headerBlockDividerPrefab)
                    {
                        GameObject blockDividerObj = Instantiate(headerBlockDividerPrefab);
                        blockDividerObj.transform.SetParent(scrollItemsContainer);
                        blockDividerObj.transform.localScale = headerBlockDividerPrefab.transform.localScale;
                        blockDividerObj.SetActive(true);
                    }
                }
                HandlePopupHeader(currentItem);
                // Numbering restarts per block. The first button after any header is 1, which
                // IsEven turns into true, so every block starts on evenColor.
                currentButtons = 0;
                blocks++;
            }
            else if (currentItem is PopupScrollButton)
                HandlePopupButton(currentItem, ++currentButtons);
        }

        // The base overload fills the header, body and bottom buttons, and the header container
        // check below reads header.text after that.
        FillPopup(header, body, style, buttonA, buttonB, callbackA, callbackB);

        if (popupHeaderContainer)
            popupHeaderContainer.SetActive(!String.IsNullOrEmpty(this.header.text));
    }

    #endregion Customize Popup

    #region Handle Items

    protected virtual void HandlePopupHeader(PopupScrollItem item)
    {
        PopupScrollHeaderVisuals popupHeaderVisuals = Instantiate(scrollHeaderPrefab);
        popupHeaderVisuals.transform.SetParent(scrollItemsContainer);
        // SetParent keeps the world scale, so the template's local scale is copied back to match
        // it.
        popupHeaderVisuals.transform.localScale = scrollHeaderPrefab.transform.localScale;
        popupHeaderVisuals.gameObject.SetActive(true);
        popupHeaderVisuals.ItemData = item;
    }

    protected virtual void HandlePopupButton(PopupScrollItem item, int currentButtons)
    {
        PopupScrollButtonVisuals popupButtonVisuals = Instantiate(scrollButtonPrefab);
        popupButtonVisuals.transform.SetParent(scrollItemsContainer);
        popupButtonVisuals.transform.localScale = scrollButtonPrefab.transform.localScale;
        popupButtonVisuals.gameObject.SetActive(true);
        // Button n gets IsEven true when n is odd, so 1 and 3 use evenColor and 2 and 4 use
        // oddColor.
        popupButtonVisuals.IsEven = !((currentButtons % 2) == 0);
        popupButtonVisuals.ItemData = item;
        // The cast is captured for the click closure; FillPopup only passes PopupScrollButton
        // items here.
        var tempItem = (PopupScrollButton)item;
        popupButtonVisuals.OnClicked += delegate
        {
            if (tempItem.OnSelected != null)
                tempItem.OnSelected();

            // The item's own callback runs first, then the popup's OnButtonClick with
            // int.MaxValue.
            OnButtonClick(int.MaxValue);
        };
    }

    #endregion Handle Items

    #region behavior Methods

    /// <summary>
    /// Sizes the scroll area in two passes, each waiting until Unity's layout reflects the last
    /// change. Example with a 1000-high parent, max 0.8 and min 0.3: content of 1200 sets min
    /// height 1200 and the panel grows to 1400. That exceeds the cap of 800, so the min height
    /// drops by 600 to 600.
    /// </summary>
    protected virtual IEnumerator RunUpdateHeights()
    {
        float contentHeight = scrollItemsContainer.rect.height;

        // wait a frame because the layout isn't yet calculated
        while (scrollItemsContainer.rect.height == contentHeight)
            yield return null;

        contentHeight = scrollItemsContainer.rect.height;
        // Captured before minHeight changes so the next loop can notice the panel resize.
        float panelHeight = (panel.transform as RectTransform).rect.height;

        // scroll rect layout min             content
        scrollRectLayout.minHeight = scrollItemsContainer.rect.height;

        // wait a frame because the layout isn't yet calculated
        while ((panel.transform as RectTransform).rect.height == panelHeight)
            yield return null;

        panelHeight = (panel.transform as RectTransform).rect.height;

        // if panel goes over the max screen height
        float maxHeight = (panel.transform as RectTransform).rect.height;
        float maxCanvasHeight = (PopupManager.instance.popupParent as RectTransform).rect.height * panelMaxCanvasHeight;

        // remove max min height from layout
        if (maxHeight > maxCanvasHeight)
        {
            scrollRectLayout.minHeight -= (maxHeight - maxCanvasHeight);
        }

        float minCanvasHeight = (PopupManager.instance.popupParent as RectTransform).rect.height * panelMinCanvasHeight;

        // remove min panel height from layout 
        if (panelHeight < minCanvasHeight)
        {
            // Here panelHeight minus the minimum is negative, so this adds the shortfall: a panel
            // of 200 against a minimum of 400 raises the min height by 200.
            scrollRectLayout.minHeight -= (panelHeight - minCanvasHeight);
        }

        // Compared against the content height measured in the first pass, so only a scroll area at
        // least as tall as its content stops scrolling.
        if (disableScrollIfFits && scrollRectLayout.minHeight >= contentHeight)
            scrollRect.vertical = false;
    }

    #endregion behavior Methods
}
