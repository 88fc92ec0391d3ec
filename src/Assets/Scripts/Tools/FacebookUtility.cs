/*
 * Runs the Facebook account flows: creating an account from a Facebook login, linking and
 * unlinking Facebook on the current player, claiming legacy inventory by Facebook id, and sending
 * invites or shares. The flows chain backend callbacks. An optional loading popup is opened at the
 * start and destroyed on each ending path. Failures become a localized popup looked up under a
 * Facebook/<flow>/Errors/ prefix. Link and unlink are confirmed first through the Ask methods.
 */
using I2.Loc;
using LetrzBackend;
using System;
using UnityEngine;

public class FacebookUtility
{
    /// <summary>
    /// Steps run in this order: Facebook login, LoginAnonymousForceCreateAccount,
    /// LinkFacebookAccount without rewards, then LoginWithFacebook. A failure in the final login is
    /// ignored, and both outcomes end as success.
    /// </summary>
    public static void RegisterAccount(Action successHandler, Action cancelOrFailedHandler, bool showLoadingPopup = true)
    {
        if (showLoadingPopup)
            PopupManager.instance.CreateLoadingPopup();

        // Shared by every failing step. Its popup button passes cancelOrFailedHandler straight
        // through as the callback.
        Backend.ErrorDelegate onError = delegate (BackendError err)
        {
            if (showLoadingPopup)
                PopupManager.instance.DestroyLoadingPopup();

            err.GetLocalizedMessage("Facebook/Register/Errors/", out string errorTitle, out string errorMessage);
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Cancel"), null, cancelOrFailedHandler);
        };

        Backend.Instance.Facebook.Login(delegate (BackendFacebook.FacebookLoginResult loginResult)
        {
            Backend.Instance.LoginAnonymousForceCreateAccount(delegate ()
            {
                // Rewards are not added here, and unlike LinkAccount no AddLinkAccountRewards call
                // follows.
                bool addLinkRewards = false;
                BackendPlayer.Instance.LinkFacebookAccount(loginResult, addLinkRewards, delegate ()
                {
                    Action login = delegate ()
                    {
                        Action onBackendFacebookLogin = delegate ()
                        {
                            if (showLoadingPopup)
                                PopupManager.instance.DestroyLoadingPopup();
                            if (successHandler != null)
                                successHandler();
                        };

                        Backend.Instance.LoginWithFacebook(false, delegate ()
                        {
                            onBackendFacebookLogin();
                        }, delegate (BackendError err)
                        {
                            onBackendFacebookLogin();
                        });
                    };

                    login();
                }, delegate (BackendError err)
                {
                    // A failed link logs out of the backend before the error is shown. If logout
                    // succeeds, the popup shows the link error; if it fails, the popup shows the
                    // logout error instead.
                    Backend.Instance.Logout(delegate ()
                    {
                        onError(err);
                    }, onError);
                });
            }, onError);
        }, onError);
    }

    /// <summary>
    /// Asks the user to confirm before linking. Confirm runs LinkAccount with its loading popup,
    /// and cancel calls cancelHandler.
    /// </summary>
    public static void AskForLinkAccount(Action successHandler, Action cancelHandler)
    {
        string linkTitle = LocalizationManager.GetTranslation("Facebook/Link/Confirm/Default-Title");

        string linkMessage = LocalizationManager.GetTranslation("Facebook/Link/Confirm/Default-Body");

        string buttonLabelCancel = LocalizationManager.GetTranslation("Facebook/Link/Confirm/Buttons/Cancel");
        // Falls back to the generic label when the flow-specific translation is empty. The same
        // fallback applies to the confirm label below.
        if (string.IsNullOrEmpty(buttonLabelCancel))
            buttonLabelCancel = LocalizationManager.GetTranslation("Buttons/Cancel");

        string buttonLabelGo = LocalizationManager.GetTranslation("Facebook/Link/Confirm/Buttons/LinkFacebook");
        if (string.IsNullOrEmpty(buttonLabelGo))
            buttonLabelGo = LocalizationManager.GetTranslation("Buttons/Confirm");

        PopupManager.instance.CreateStandardPopup(linkTitle, linkMessage, PopupManager.PopupStyle.horizontalButtons,
            buttonLabelCancel, buttonLabelGo, cancelHandler, delegate ()
            {
                LinkAccount(successHandler, cancelHandler);
            });
    }

    /// <summary>
    /// Logs out of Facebook, then logs in, links without rewards, and adds link rewards. A reward
    /// failure is treated as success. Login failures use the Login error prefix, while link and
    /// logout failures use the Link prefix.
    /// </summary>
    public static void LinkAccount(Action successHandler, Action cancelHandler, bool showLoadingPopup = true)
    {
        if (showLoadingPopup)
            PopupManager.instance.CreateLoadingPopup();

        // Until login succeeds, {[NAME]} in the error text is replaced with an empty string.
        BackendFacebook.FacebookLoginResult cachedLoginResult = new BackendFacebook.FacebookLoginResult();
        cachedLoginResult.Fullname = string.Empty;

        Action<string, BackendError> errHandler = delegate (string type, BackendError err)
        {
            if (showLoadingPopup)
                PopupManager.instance.DestroyLoadingPopup();

            // For example, type "Login" builds the prefix "Facebook/Login/Errors/".
            err.GetLocalizedMessage(string.Format("Facebook/{0}/Errors/", type), out string errorTitle, out string errorMessage);
            errorTitle = errorTitle.Replace("{[NAME]}", cachedLoginResult.Fullname);
            errorMessage = errorMessage.Replace("{[NAME]}", cachedLoginResult.Fullname);
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Continue"), null, delegate ()
                {
                    if (cancelHandler != null)
                        cancelHandler();
                });
        };

        BackendFacebook FB = Backend.Instance.Facebook;
        FB.Logout(delegate ()
        {
            FB.Login(delegate (BackendFacebook.FacebookLoginResult loginResult)
            {
                // The login result is stored so that any later link error can show the user's full
                // name.
                cachedLoginResult = loginResult;
                bool addLinkRewards = false;
                BackendPlayer.Instance.LinkFacebookAccount(cachedLoginResult, addLinkRewards, delegate ()
                {
                    // Both outcomes destroy the popup and call successHandler, so a reward error
                    // never reaches errHandler.
                    BackendPlayer.Instance.AddLinkAccountRewards(BackendPlayer.LinkAccountRewardsTypes.Facebook, delegate ()
                    {
                        if (showLoadingPopup)
                            PopupManager.instance.DestroyLoadingPopup();
                        if (successHandler != null)
                            successHandler();
                    }, delegate (BackendError err)
                    {
                        if (showLoadingPopup)
                            PopupManager.instance.DestroyLoadingPopup();
                        if (successHandler != null)
                            successHandler();
                    });
                }, delegate (BackendError err)
                {
                    errHandler("Link", err);
                });
            }, delegate (BackendError err)
            {
                errHandler("Login", err);
            });
        }, delegate (BackendError err)
        {
            errHandler("Link", err);
        });
    }

    /// <summary>
    /// Same flow as the email claim, but keyed on the Facebook id, flag and message keys: at most
    /// one claim, three attempts in total, and false when the flag is already set or every attempt
    /// fails.
    /// </summary>
    public static void ClaimLetrz1Inventory(string facebookId, Action<bool> finishedHandler, bool showMessageIfClaimed = true)
    {
        int claimInventoryTries = 0;
        Action claimInventory = null;
        claimInventory = delegate ()
        {
            if (!BackendPlayer.Instance.Letrz1InventoryClaimedFacebook)
            {
                BackendPlayer.Instance.ClaimLetrz1InventoryWithFacebook(facebookId, delegate (bool claimed)
                {
                    // Set on any successful response, even one where claimed is false.
                    BackendPlayer.Instance.Letrz1InventoryClaimedFacebook = true;
                    if (claimed && showMessageIfClaimed)
                    {
                        PopupManager.instance.DestroyLoadingPopup();
                        string defaultTitle = LocalizationManager.GetTranslation("Facebook/ClaimInventory/Success/Default-Title");

                        string defaultBody = LocalizationManager.GetTranslation("Facebook/ClaimInventory/Success/Default-Body");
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
                    // Allows three attempts. The third error makes the counter 3 and ends with
                    // false.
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
    /// Asks the user to confirm before unlinking, with the same label fallbacks as
    /// AskForLinkAccount.
    /// </summary>
    public static void AskForUnlinkAccount(Action successHandler, Action cancelHandler)
    {
        string unlinkTitle = LocalizationManager.GetTranslation("Facebook/Unlink/Confirm/Default-Title");

        string unlinkMessage = LocalizationManager.GetTranslation("Facebook/Unlink/Confirm/Default-Body");

        string buttonLabelCancel = LocalizationManager.GetTranslation("Facebook/Unlink/Confirm/Buttons/Cancel");
        if (string.IsNullOrEmpty(buttonLabelCancel))
            buttonLabelCancel = LocalizationManager.GetTranslation("Buttons/Cancel");

        string buttonLabelGo = LocalizationManager.GetTranslation("Facebook/Unlink/Confirm/Buttons/UnlinkFacebook");
        if (string.IsNullOrEmpty(buttonLabelGo))
            buttonLabelGo = LocalizationManager.GetTranslation("Buttons/Confirm");

        PopupManager.instance.CreateStandardPopup(unlinkTitle, unlinkMessage, PopupManager.PopupStyle.horizontalButtons,
            buttonLabelCancel, buttonLabelGo, cancelHandler, delegate ()
            {
                UnlinkAccount(successHandler, cancelHandler);
            });
    }

    /// <summary>
    /// Unlinks on the backend. On success it also logs out of the Facebook session without
    /// callbacks. On failure it shows a localized error whose Continue button calls cancelHandler.
    /// </summary>
    public static void UnlinkAccount(Action successHandler, Action cancelHandler, bool showLoadingPopup = true)
    {
        if (showLoadingPopup)
            PopupManager.instance.CreateLoadingPopup();

        BackendPlayer.Instance.UnlinkFacebookAccount(delegate ()
        {
            if (showLoadingPopup)
                PopupManager.instance.DestroyLoadingPopup();

            Backend.Instance.Facebook.Logout(null, null);

            if (successHandler != null)
                successHandler();
        }, delegate (BackendError err)
        {
            if (showLoadingPopup)
                PopupManager.instance.DestroyLoadingPopup();

            err.GetLocalizedMessage("Facebook/Unlink/Errors/", out string errorTitle, out string errorMessage);
            PopupManager.instance.CreateStandardPopup(errorTitle, errorMessage, PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Continue"), null, delegate ()
                {
                    if (showLoadingPopup)
                        PopupManager.instance.DestroyLoadingPopup();

                    if (cancelHandler != null)
                        cancelHandler();
                });
        });
    }

    /// <summary>
    /// Sends Facebook app requests and calls finishedHandler, if given, from the request's
    /// completion callback.
    /// </summary>
    public static void InviteFriends(Action finishedHandler = null)
    {
        Backend.Instance.Facebook.SendAppRequests(delegate ()
        {
            if (finishedHandler != null)
                finishedHandler();
        });
    }

    public static void Share(Action finishedHandler = null)
    {
        // Passes finishedHandler, which may be null, straight to the share call.
        Backend.Instance.Facebook.Share(finishedHandler);
    }
}
