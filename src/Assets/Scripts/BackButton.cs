/*
 * Handles the Escape key, which Unity also reports for Android's back key, across the whole app.
 * OnBack subscribers get the first chance, newest first. If none returns true, the header's back
 * button is clicked when a header is present; otherwise the app quits. The object survives scene
 * loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BackButton : MonoBehaviour
{
    public delegate bool BackDelegate();
    public static event BackDelegate OnBack;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (OnBack != null)
            {
                Delegate[] delegates = OnBack.GetInvocationList();
                // Walks the invocation list backwards so the most recent subscriber answers first;
                // returning true stops the chain, and a handler that throws is logged before the
                // next one is tried.
                for (int i = delegates.Length - 1; i >= 0; i--)
                {
                    try
                    {
                        bool handled = ((BackDelegate)delegates[i])();
                        if (handled)
                        {
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("[HeaderManager.OnBack] Caught exception: " + e.ToString());
                    }
                }
            }

            if (HeaderManager.IsPresent)
            {
                AttemptHeaderBackButtonClick();
                return;
            }
            else
            {
                QuitApplication();
                return;
            }
        }
    }

    /// <summary>
    /// Simulates a tap on the header back button. RaycastAll returns hits sorted front to back, so
    /// the click goes to results[0], the topmost object at that point, which may be the button or
    /// something covering it.
    /// </summary>
    public static void AttemptHeaderBackButtonClick()
    {
        var eventSystem = EventSystem.current;
        // Falls back to any EventSystem in the scene and makes it current.
        if (eventSystem == null)
        {
            eventSystem = FindObjectOfType<EventSystem>();
            EventSystem.current = eventSystem;
        }

        if (eventSystem == null)
        {
            Debug.LogError("[AndroidBackButtonManager] No EventSystem found!");
            return;
        }

        PointerEventData ped = new PointerEventData(eventSystem);
        var backButton = HeaderManager.Instance.visuals.backButton;

        // A null camera converts positions as for a screen-space overlay canvas.
        ped.position = RectTransformUtility.WorldToScreenPoint(null, backButton.transform.position);

        List<RaycastResult> results = new List<RaycastResult>();
        eventSystem.RaycastAll(ped, results);

        if (results != null && results.Count > 0)
        {
            ExecuteEvents.Execute(results[0].gameObject, ped, ExecuteEvents.pointerClickHandler);
        }
    }

    public static void QuitApplication()
    {
        Application.Quit();
    }
}
