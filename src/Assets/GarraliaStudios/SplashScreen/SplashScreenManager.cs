/*
 * Runs the splash scene. It fixes the language, counts launches, starts the automatic login and,
 * once the splash animation ends, sends the player to MainMenu or Login. Start raises Init, and
 * one frame later Finish, through onChangeStatus. SplashScreenVisuals.onFinished then calls
 * OnFinished, which waits on loggingIn behind a loading popup when needed. A stored loginErr leads
 * to an error popup whose retry path logs in again and repeats that wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenManager : MonoBehaviour
{
    public delegate void ChangeSplashScreenStatus(Status status);
    public static event ChangeSplashScreenStatus onChangeStatus;

    public enum Status { Init, Anim, Finish }

    public string nextScene;

    /// <summary>
    /// Null means the last login attempt reported no error.
    /// </summary>
    LetrzBackend.BackendError loginErr;

    bool loggingIn;

    void Awake()
    {
        Application.targetFrameRate = 30;
        // Launch counter, incremented once each time this scene awakes.
        PlayerPrefs.SetInt("GAMERUNS", PlayerPrefs.GetInt("GAMERUNS", 0) + 1);
        SplashScreenVisuals.onFinished += OnFinished;

        // Revert to the first enabled language if the current one is disabled
        string currentLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
        string firstEnabledLanguage = null;
        // firstEnabledLanguage takes the first enabled language in source order, and
        // currentLanguage is cleared when any source lists it as disabled. Example: current
        // English disabled, Dutch enabled gives a switch to Dutch. With no enabled language,
        // nothing changes.
        for (int i = 0; i < I2.Loc.LocalizationManager.Sources.Count; i++)
        {
            for (int j = 0; j < I2.Loc.LocalizationManager.Sources[i].mLanguages.Count; j++)
            {
                if (I2.Loc.LocalizationManager.Sources[i].mLanguages[j].IsEnabled())
                {
                    if (String.IsNullOrEmpty(firstEnabledLanguage))
                    {
                        firstEnabledLanguage = I2.Loc.LocalizationManager.Sources[i].mLanguages[j].Name;
                    }
                }
                else if (I2.Loc.LocalizationManager.Sources[i].mLanguages[j].Name == currentLanguage)
                {
                    currentLanguage = null;
                }
            }
        }
        if (String.IsNullOrEmpty(currentLanguage) && !String.IsNullOrEmpty(firstEnabledLanguage))
        {
            I2.Loc.LocalizationManager.CurrentLanguage = firstEnabledLanguage;
        }
    }

    // after every Awake of the scene, so that the visuals hear the status changes
    void Start()
    {
        StartCoroutine(RunSplash());
    }

    private void OnDestroy()
    {
        // The event is static, so leaving it subscribed would keep calling this manager after the
        // scene is gone.
        SplashScreenVisuals.onFinished -= OnFinished;
    }

    void OnFinished()
    {
        // The animation can end before the backend answers; in that case the check waits behind a
        // loading popup.
        if (loggingIn)
        {
            PopupManager.instance.CreateLoadingPopup();
            StartCoroutine(WaitForLogin(() =>
            {
                PopupManager.instance.DestroyLoadingPopup();
                CheckLoginErrorAndSwitchToNextScene();
            }));
        }
        else
        {
            CheckLoginErrorAndSwitchToNextScene();
        }
    }

    /// <summary>
    /// Polls once per frame and runs the callback after loggingIn turns false.
    /// </summary>
    System.Collections.IEnumerator WaitForLogin(System.Action loginFinished)
    {
        while (loggingIn)
        {
            yield return null;
        }

        if (loginFinished != null)
        {
            loginFinished();
        }
    }

    IEnumerator RunSplash()
    {
        if (onChangeStatus != null)
            onChangeStatus(Status.Init);

        // Login starts during Init so it runs alongside the carousel.
        Login();

        yield return null;

        // Finish only unblocks the carousel's last slide; the scene change itself waits for
        // onFinished.
        if (onChangeStatus != null)
            onChangeStatus(Status.Finish);
    }

    void CheckLoginErrorAndSwitchToNextScene()
    {
        if(loginErr != null)
        {

            if(Debug.isDebugBuild)
            {
                Debug.LogError(loginErr.ToString());
            }

            string title, body;
            loginErr.GetLocalizedMessage("Login/Login/Errors/", out title, out body);

            string cancel = I2.Loc.LocalizationManager.GetTranslation("Buttons/Cancel");
            string retry = I2.Loc.LocalizationManager.GetTranslation("Buttons/Retry");

            // Don't show cancel if there is no possibility to retry.
            if (!LetrzBackend.Backend.Instance.CheckLoginErrorForPossibleRetry(loginErr))
                cancel = string.Empty;

            // Don't show cancel if there is no savedCredentials to either go into Guest or Login Screen
            LetrzBackend.BackendPlayer.LoginTypes[] loginTypes = LetrzBackend.Backend.Instance.AutoLoginTypes;
            bool credentialFound = false;
            // Anonymous entries are ignored; any other auto-login type with stored credentials
            // keeps cancel.
            for (int i = 0; i < loginTypes.Length; i++)
            {
                if(loginTypes[i] != LetrzBackend.BackendPlayer.LoginTypes.Anonymous &&
                   LetrzBackend.Backend.Instance.CheckLoginCredentials(loginTypes[i]))
                {
                    if (Debug.isDebugBuild)
                        Debug.LogError("Found account : " + loginTypes[i].ToString());

                    credentialFound = true;
                    break;
                }
            }
            if (!credentialFound)
                cancel = string.Empty;

            // A failed app version check gets its own popup instead of cancel and retry.
            if (loginErr.ErrorCode == (int)LetrzBackend.BackendError.CustomErrors.AppVersionCheckFailed)
                AppVersionUtility.ShowAppVersionInvalidError();
            else
                PopupManager.instance.CreateStandardPopup(title, body, PopupManager.PopupStyle.horizontalButtons, cancel, retry, SwitchToNextScene, () => {
                    // loggingIn is set before OnFinished so that it takes the waiting path instead
                    // of reading the old loginErr. Login then clears loginErr in the same frame,
                    // before WaitForLogin checks again.
                    loggingIn = true;
                    OnFinished();
                    Login();
                });
        }
        else
        {
            SwitchToNextScene();
        }
    }

    void SwitchToNextScene()
    {
        // The target scene depends only on the backend's logged-in state at this moment.
        if (LetrzBackend.Backend.Instance.LoggedIn)
            SceneSwitchManager.instance.SceneSwitch("MainMenu");
        else
            SceneSwitchManager.instance.SceneSwitch("Login");
    }

    void Login()
    {
        // Cleared first so that an error from an earlier attempt cannot reach the popup. With
        // auto-login disabled, no request is made.
        loginErr = null;
        if (LetrzBackend.Backend.Instance.AutoLoginEnabled)
        {
            loggingIn = true;
            LetrzBackend.Backend.Instance.Login(() =>
            {
                loggingIn = false;
            }, (LetrzBackend.BackendError err) =>
            {
                // Both callbacks clear loggingIn; the error path also stores err for
                // CheckLoginErrorAndSwitchToNextScene.
                loggingIn = false;
                loginErr = err;
            });
        }
    }
}
