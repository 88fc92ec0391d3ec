/*
 * A two-button popup. Awake ties button A to index 0 and button B to index 1, and FillPopup sets
 * the translated texts and the callback for each index. A click destroys the popup and then runs
 * that index's callback. Subclasses add their own fields through FillPopup overloads and the
 * virtual OnButtonClick.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PopupVisuals : MonoBehaviour
{
    [Header("Popup")]
    public GameObject panel;
    public Text header;
    public Text body;

    [Space(8f)]
    public Button buttonA;
    public Text buttonALabel;
    public Button buttonB;
    public Text buttonBLabel;

    /// <summary>
    /// Index 0 is button A and index 1 is button B. Each FillPopup overwrites both slots, so a null
    /// callback clears an older one.
    /// </summary>
    Action[] callbacks = new Action[2];

    #region MonoBehaviour methods

    protected virtual void Awake()
    {
        buttonA.onClick.AddListener(delegate { OnButtonClick(0); });
        buttonB.onClick.AddListener(delegate { OnButtonClick(1); });
    }

    #endregion MonoBehaviour methods
    #region Customize Popup

    public void FillPopup(string header, string body,
        PopupManager.PopupStyle style = PopupManager.PopupStyle.horizontalButtons,
        string buttonA = null, string buttonB = null,
        Action callbackA = null, Action callbackB = null)
    {
        this.header.text = Translate(header);
        this.body.text = Translate(body);
        // Visibility follows the raw body, not its translation, so an empty body hides the text.
        this.body.gameObject.SetActive(!String.IsNullOrEmpty(body));

        SetButton(this.buttonA, buttonALabel, buttonA);
        SetButton(this.buttonB, buttonBLabel, buttonB);
        callbacks[0] = callbackA;
        callbacks[1] = callbackB;
    }

    void SetButton(Button button, Text label, string text)
    {
        // a button without a label is not shown
        label.text = Translate(text);
        button.gameObject.SetActive(!String.IsNullOrEmpty(text));
    }

    // shows a term translated and text that is no term as it is
    public static string Translate(string text)
    {
        // Null or empty comes back unchanged: null stays null.
        if (String.IsNullOrEmpty(text))
            return text;

        string translation = LocalizationManager.GetTranslation(text);
        // A string that is no term gets an empty translation and is shown as it is; for example,
        // "Hello" stays "Hello".
        return String.IsNullOrEmpty(translation) ? text : translation;
    }

    #endregion Customize Popup
    #region behavior Methods

    // index of the button; any other index closes the popup without a callback
    protected virtual void OnButtonClick(int index)
    {
        // Destroy takes effect at the end of the frame, so the callback below still runs while the
        // popup exists.
        Destroy(gameObject);

        // Indexes outside 0..1 or slots with no callback only close the popup.
        if (index >= 0 && index < callbacks.Length && callbacks[index] != null)
            callbacks[index]();
    }

    #endregion behavior Methods
}
