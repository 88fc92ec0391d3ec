/*
 * Persistent singleton that loads scenes behind an optional tile transition. SceneSwitch runs one
 * AllowSceneSwitchCoroutine at a time. That coroutine covers the screen, stores the hand-off data,
 * loads the scene, waits three frames and uncovers it, polling visuals.waitForMe after each
 * animation call. SceneSwitchData stays readable until the next switch replaces it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitchManager : MonoBehaviour
{
    #region Variables

    static SceneSwitchManager mInstance;
    public SceneSwitchVisuals visuals;

    Coroutine sceneSwitchCoroutine;

    #endregion Variables
    #region Properties

    public static SceneSwitchManager instance { get { return mInstance; } }

    public object SceneSwitchData
    {
        get;
        private set;
    }

    #endregion Properties
    #region MonoBehaviour methods

    void Awake()
    {
        // singleton
        if (mInstance == null)
        {
            mInstance = this;
        }
        else
        {
            // A duplicate arriving with a loaded scene removes its whole GameObject, so the first
            // instance keeps running its coroutines across loads.
            DestroyImmediate(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    #endregion MonoBehaviour methods

    /// <summary>
    /// Calls made while a switch is running are dropped, not queued.
    /// </summary>
    public void SceneSwitch(string scene, object sceneSwitchData = null, bool useAnimation = true)
    {
        if (sceneSwitchCoroutine != null)
            return;

        sceneSwitchCoroutine = StartCoroutine(AllowSceneSwitchCoroutine(scene, sceneSwitchData, useAnimation));
    }

    public IEnumerator AllowSceneSwitchCoroutine(string scene, object sceneSwitchData = null, bool useAnimation = true)
    {
        if (useAnimation)
        {
            visuals.StartSwitchAnimation();

            while (visuals.waitForMe)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // Stored before loading so objects in the new scene can read it as they start.
        SceneSwitchData = sceneSwitchData;
        SceneManager.LoadScene(scene);

        // wait at least 3 frames so delegates can subscribe -> allows for complex stages
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (useAnimation)
        {
            visuals.EndSwitchAnimation();

            while (visuals.waitForMe)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // Cleared last, so new switch requests are accepted only after the reveal finishes.
        sceneSwitchCoroutine = null;
    }
}
