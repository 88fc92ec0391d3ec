/*
 * Adds one text field to the base popup. FillPopup stores the input callback and the field's
 * starting text before it fills the shared parts. On a click on either button, confirm or cancel,
 * the typed text is handed to the callback first, and then the base closes the popup and runs that
 * button's own callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupInputVisuals : PopupVisuals
{
    public delegate void InputDelegate(string input);

    [Header("Input")]
    public InputField input;
    public Text inputPlaceholder;

    InputDelegate onInput;

    #region Customize Popup

    public void FillPopup(string header, string body, string placeholder, InputDelegate onInput, string inputText,
        PopupManager.PopupStyle style = PopupManager.PopupStyle.horizontalButtons,
        string buttonA = null, string buttonB = null,
        Action callbackA = null, Action callbackB = null)
    {
        this.onInput = onInput;
        input.text = inputText ?? string.Empty;
        inputPlaceholder.text = Translate(placeholder);

        FillPopup(header, body, style, buttonA, buttonB, callbackA, callbackB);
    }

    #endregion Customize Popup
    #region behavior Methods

    /// <summary>
    /// Runs for both buttons, so onInput also gets the text when the popup is cancelled.
    /// </summary>
    protected override void OnButtonClick(int index)
    {
        // hand back the typed text before the button's callback runs
        if (onInput != null)
            onInput(input.text);

        base.OnButtonClick(index);
    }

    #endregion behavior Methods
}
