/*
 * Fills an email form popup and hands its fields back on confirm. Input texts default to empty,
 * placeholders pass through Translate, and the check field is shown only when PasswordCheckEnabled
 * is set. The rest goes to the base FillPopup with horizontal buttons. The confirm delegate reads
 * the fields at click time; the base Destroy is deferred to the end of the frame, so they are
 * still readable then.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEmailInputVisuals : PopupVisuals
{
    [Header("Email")]
    public InputField emailInput;
    public Text emailPlaceholder;
    public InputField passwordInput;
    public Text passwordPlaceholder;
    public InputField passwordCheckInput;
    public Text passwordCheckPlaceholder;

    #region Customize Popup

    public void FillPopup(PopupManager.CreateEmailInputPopupParameters parameters)
    {
        // A null input becomes empty, so the field never holds null.
        emailInput.text = parameters.EmailInput ?? string.Empty;
        passwordInput.text = parameters.PasswordInput ?? string.Empty;
        passwordCheckInput.text = parameters.PasswordCheckInput ?? string.Empty;
        emailPlaceholder.text = Translate(parameters.EmailInputPlaceholder);
        passwordPlaceholder.text = Translate(parameters.PasswordInputPlaceholder);
        passwordCheckPlaceholder.text = Translate(parameters.PasswordCheckInputPlaceholder);
        passwordCheckInput.gameObject.SetActive(parameters.PasswordCheckEnabled);

        FillPopup(parameters.Title, parameters.Body, PopupManager.PopupStyle.horizontalButtons,
            parameters.ButtonCancel, parameters.ButtonConfirm, parameters.ButtonCancelCallback, delegate ()
            {
                // without the check field the password is its own check
                string passwordCheck = parameters.PasswordCheckEnabled ? passwordCheckInput.text : passwordInput.text;
                // OnConfirm is optional. Without it, confirm only closes the popup.
                if (parameters.OnConfirm != null)
                    parameters.OnConfirm(emailInput.text, passwordInput.text, passwordCheck);
            });
    }

    #endregion Customize Popup
}
