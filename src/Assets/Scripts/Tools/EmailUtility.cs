/*
 * Runs the popup flows that link an email and password to the current player and that register a
 * new account with one. Each flow opens an email input popup. On confirm it checks that the two
 * password fields match, then shows a loading popup while the backend call runs. On error it shows
 * a localized message whose button reopens the input popup with the entered values, so the user
 * can retry without retyping. A successful link then requests link rewards and runs the legacy
 * inventory claim. Callers learn the outcome only through the success and cancel-or-failed
 * actions.
 */
using I2.Loc;
using LetrzBackend;
using System;
using UnityEngine;

public class EmailUtility
{
    /// <summary>
    /// Public entry point for linking. If the player is already linked to an email it returns
    /// without calling either handler, so a caller waiting on a callback gets none in that case.
    /// </summary>
    public static void AddUsernameEmailToProfile(Action successHandler, Action cancelOrFailedHandler)
    {
        if (BackendPlayer.Instance.IsLinkedToEmail)
            return;

        // Starts with empty fields. The overload that takes values is reached again only from the
        // retry paths, which pass the user's previous input back in.
        AddUsernameEmailToProfile(string.Empty, string.Empty, string.Empty, successHandler, cancelOrFailedHandler);
    }

    /// <summary>
    /// Builds and shows the link popup, prefilled with the given email, password and check. Confirm
    /// goes to the validation handler, and cancel calls cancelOrFailedHandler if it is set.
    /// </summary>
    private static void AddUsernameEmailToProfile(string email, string password, string passwordCheck, Action successHandler, Action cancelOrFailedHandler)
    {
        string popupTitle = LocalizationManager.GetTranslation("Email/Link/Default-Title");

        string popupBody = LocalizationManager.GetTranslation("Email/Link/Default-Body");

        // The confirm delegate captures both handlers, so they are carried through every retry
        // loop back into this popup.
        PopupManager.CreateEmailInputPopupParameters popupParameters = new PopupManager.CreateEmailInputPopupParameters(popupTitle, popupBody, delegate (string _email, string _password, string _passwordCheck)
        {
            HandleAddUsernameEmailToProfileInputPopupConfirm(_email, _password, _passwordCheck, successHandler, cancelOrFailedHandler);
        });

        popupParameters.ButtonCancelCallback = delegate ()
        {
            if (cancelOrFailedHandler != null)
                cancelOrFailedHandler();
        };

        popupParameters.EmailInput = email;
        popupParameters.PasswordInput = password;
        popupParameters.PasswordCheckInput = passwordCheck;

        popupParameters.EmailInputPlaceholder = LocalizationManager.GetTranslation("Email/EmailPlaceholder");
        popupParameters.PasswordInputPlaceholder = LocalizationManager.GetTranslation("Email/PasswordPlaceholder");
        popupParameters.PasswordCheckInputPlaceholder = LocalizationManager.GetTranslation("Email/PasswordCheckPlaceholder");

        popupParameters.ButtonCancel = LocalizationManager.GetTranslation("Buttons/Cancel");
        popupParameters.ButtonConfirm = LocalizationManager.GetTranslation("Buttons/Confirm");

        // Shows the third field, which is what the match check in the confirm handler compares
        // against.
        popupParameters.PasswordCheckEnabled = true;

        PopupManager.instance.CreateEmailInputPopup(popupParameters);
    }

    /// <summary>
    /// Validates and submits a link in this order: the password match check comes before any
    /// backend call, then the loading popup, then AddUsernamePassword, then AddLinkAccountRewards,
    /// then the legacy inventory claim.
    /// </summary>
    private static void HandleAddUsernameEmailToProfileInputPopupConfirm(string email, string password, string passwordCheck, Action successHandler, Action cancelOrFailedHandler)
    {
        if (!password.Equals(passwordCheck))
        {
            // This error is built locally only so the localized lookup under the link error prefix
            // can be reused with the PasswordDontMatch code.
            BackendError backendError = new BackendError
            {
                ErrorCodeString = "PasswordDontMatch",
            };
            backendError.GetLocalizedMessage("Email/Link/Errors/", out string errorTitle, out string errorMessage);
            // Continue reopens the input popup with all three values kept, so the user only has to
            // correct the field that differs.
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Continue"), null, delegate ()
                {
                    AddUsernameEmailToProfile(email, password, passwordCheck, successHandler, cancelOrFailedHandler);
                });
            return;
        }

        // Every path after this point has to destroy the popup: the error callback below does it
        // directly, and the success path does it inside the claim callback.
        PopupManager.instance.CreateLoadingPopup();

        BackendPlayer.Instance.AddUsernamePassword(BackendPlayer.Instance.ID, email, password, delegate ()
        {
            // Shared continuation, so the inventory claim runs whether the reward request succeeds
            // or fails.
            Action onAddRewardsFinished = delegate ()
            {
                ClaimLetrz1Inventory(email, delegate (bool claimed)
                {
                    PopupManager.instance.DestroyLoadingPopup();
                    // When an item was claimed, ClaimLetrz1Inventory has already shown its own
                    // success popup and delays its callback until Continue is pressed. Otherwise
                    // the generic link success popup is shown here and successHandler runs
                    // straight away without waiting for the button.
                    if (!claimed)
                    {
                        string defaultTitle = LocalizationManager.GetTranslation("Email/Link/Success/Default-Title");

                        string defaultBody = LocalizationManager.GetTranslation("Email/Link/Success/Default-Body");
                        PopupManager.instance.CreateStandardPopup(defaultTitle, defaultBody, PopupManager.PopupStyle.horizontalButtons,
                            LocalizationManager.GetTranslation("Buttons/Continue"));
                    }
                    if (successHandler != null)
                        successHandler();
                });
            };

            // A reward failure is deliberately treated the same as success. The error is dropped,
            // and the link still counts as done.
            BackendPlayer.Instance.AddLinkAccountRewards(BackendPlayer.LinkAccountRewardsTypes.Email, delegate ()
            {
                onAddRewardsFinished();
            }, delegate (BackendError err)
            {
                onAddRewardsFinished();
            });
        }, delegate (BackendError err)
        {
            PopupManager.instance.DestroyLoadingPopup();

            // The first button, labelled Cancel, reopens the prefilled input popup rather than
            // calling cancelOrFailedHandler. The second callback resubmits the same values
            // directly.
            err.GetLocalizedMessage("Email/Link/Errors/", out string errorTitle, out string errorMessage);
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Cancel"), string.Empty, delegate
                {
                    AddUsernameEmailToProfile(email, password, passwordCheck, successHandler, cancelOrFailedHandler);
                }, delegate
                {
                    HandleAddUsernameEmailToProfileInputPopupConfirm(email, password, passwordCheck, successHandler, cancelOrFailedHandler);
                });
        });
    }

    /// <summary>
    /// Claims the legacy inventory at most once per player. If the claimed-by-email flag is already
    /// set, it reports false at once. Nothing is returned, and the result only reaches
    /// finishedHandler.
    /// </summary>
    public static void ClaimLetrz1Inventory(string email, Action<bool> finishedHandler, bool showMessageIfClaimed = true)
    {
        int claimInventoryTries = 0;
        Action claimInventory = null;
        // The delegate is declared as null first and then assigned, so that it can call itself on
        // retry.
        claimInventory = delegate ()
        {
            if (!BackendPlayer.Instance.Letrz1InventoryClaimedEmail)
            {
                BackendPlayer.Instance.ClaimLetrz1InventoryWithEmail(email, delegate (bool claimed)
                {
                    // The flag is set on any successful response, including one where claimed is
                    // false, so later calls short-circuit to false.
                    BackendPlayer.Instance.Letrz1InventoryClaimedEmail = true;
                    // With the message on, this also destroys the loading popup the caller opened.
                    // finishedHandler then waits until Continue is pressed.
                    if (claimed && showMessageIfClaimed)
                    {
                        PopupManager.instance.DestroyLoadingPopup();
                        string defaultTitle = LocalizationManager.GetTranslation("Email/ClaimInventory/Success/Default-Title");

                        string defaultBody = LocalizationManager.GetTranslation("Email/ClaimInventory/Success/Default-Body");
                        PopupManager.instance.CreateStandardPopup(defaultTitle, defaultBody, PopupManager.PopupStyle.horizontalButtons,
                            LocalizationManager.GetTranslation("Buttons/Continue"), null, delegate ()
                            {
                                if (finishedHandler != null)
                                    finishedHandler(claimed);
                            });
                    }
                    else if (finishedHandler != null)
                        finishedHandler(claimed);
                }, delegate (BackendError err)
                {
                    claimInventoryTries++;
                    // Allows three attempts in total. After the first and second errors the
                    // counter is 1 and 2 and the call is retried; after the third error it is 3
                    // and the handler gets false.
                    if (claimInventoryTries < 3)
                    {
                        claimInventory();
                    }
                    else
                    {
                        if (finishedHandler != null)
                            finishedHandler(false);
                    }
                });
            }
            else if (finishedHandler != null)
                finishedHandler(false);
        };
        claimInventory();
    }

    /// <summary>
    /// Registration entry point that starts with empty fields.
    /// </summary>
    public static void RegisterAccount(Action successHandler, Action cancelOrFailedHandler)
    {
        RegisterAccount(string.Empty, string.Empty, string.Empty, successHandler, cancelOrFailedHandler);
    }

    /// <summary>
    /// Shows the same popup layout as the link flow, but with registration titles. It is public, so
    /// callers can prefill the fields.
    /// </summary>
    public static void RegisterAccount(string email, string password, string passwordCheck, Action successHandler, Action cancelOrFailedHandler)
    {
        string popupTitle = LocalizationManager.GetTranslation("Email/Register/Default-Title");

        string popupBody = LocalizationManager.GetTranslation("Email/Register/Default-Body");

        PopupManager.CreateEmailInputPopupParameters popupParameters = new PopupManager.CreateEmailInputPopupParameters(popupTitle, popupBody, delegate (string _email, string _password, string _passwordCheck)
        {
            HandleRegisterInputPopupConfirm(_email, _password, _passwordCheck, successHandler, cancelOrFailedHandler);
        });

        popupParameters.ButtonCancelCallback = delegate ()
        {
            if (cancelOrFailedHandler != null)
                cancelOrFailedHandler();
        };

        popupParameters.EmailInput = email;
        popupParameters.PasswordInput = password;
        popupParameters.PasswordCheckInput = passwordCheck;

        popupParameters.EmailInputPlaceholder = LocalizationManager.GetTranslation("Email/EmailPlaceholder");
        popupParameters.PasswordInputPlaceholder = LocalizationManager.GetTranslation("Email/PasswordPlaceholder");
        popupParameters.PasswordCheckInputPlaceholder = LocalizationManager.GetTranslation("Email/PasswordCheckPlaceholder");

        popupParameters.ButtonCancel = LocalizationManager.GetTranslation("Buttons/Cancel");
        popupParameters.ButtonConfirm = LocalizationManager.GetTranslation("Buttons/Confirm");

        popupParameters.PasswordCheckEnabled = true;

        PopupManager.instance.CreateEmailInputPopup(popupParameters);
    }

    /// <summary>
    /// Same validation as the link flow, but on success it only registers. No rewards request or
    /// inventory claim follows.
    /// </summary>
    private static void HandleRegisterInputPopupConfirm(string email, string password, string passwordCheck, Action successHandler, Action cancelOrFailedHandler)
    {
        if (!password.Equals(passwordCheck))
        {
            BackendError backendError = new BackendError
            {
                ErrorCodeString = "PasswordDontMatch",
            };
            backendError.GetLocalizedMessage("Email/Register/Errors/", out string errorTitle, out string errorMessage);
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Continue"), null,
                delegate ()
                {
                    RegisterAccount(email, password, passwordCheck, successHandler, cancelOrFailedHandler);
                });
            return;
        }

        PopupManager.instance.CreateLoadingPopup();

        Backend.Instance.RegisterWithEmailAddress(email, password, delegate ()
        {
            PopupManager.instance.DestroyLoadingPopup();
            if (successHandler != null)
                successHandler();
        }, delegate (BackendError err)
        {
            PopupManager.instance.DestroyLoadingPopup();

            // The error popup's only button reopens the prefilled registration popup. From there,
            // cancelOrFailedHandler is reached only through that popup's own cancel.
            err.GetLocalizedMessage("Email/Register/Errors/", out string errorTitle, out string errorMessage);
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Cancel"), null,
                delegate ()
                {
                    RegisterAccount(email, password, passwordCheck, successHandler, cancelOrFailedHandler);
                });
        });
    }
}
