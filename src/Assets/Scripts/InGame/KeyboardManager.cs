/*
 * Builds the on-screen keyboard in Awake from Keyboard.Current, using the layout chosen by a saved
 * index. For each row it clones the template key as many times as that row's count, gives each key
 * a running index, and forwards every key press to the static onKeyboardPressed event. The
 * backspace key gets the index after the last letter. When a booster activates, the key whose
 * index equals bonusKeyboard is outlined and all others are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LetrzBackend;

public class KeyboardManager : MonoBehaviour
{
    public Transform[] rows;
    public KeyboardLetterVisuals originalLetter;
    public KeyboardLetterVisuals backspace;

    public delegate void KeyboardPressed(int index);
    public static event KeyboardPressed onKeyboardPressed;

    Keyboard keyboardLayout;
    List<KeyboardLetterVisuals> keyboardLetters;

    private void Awake()
    {
        int i = 0;
        keyboardLayout = Keyboard.Current;

        keyboardLetters = new List<KeyboardLetterVisuals>();
        // The saved layout index defaults to 0 and must be a valid index into layouts.
        int keyboardIndex = PlayerPrefs.GetInt("currentKeyboardIndex", 0);
        for (int y = 0; y < keyboardLayout.layouts[keyboardIndex].rows.Length; y++)
        {
            // Each rows[y] is a count of keys, and i keeps running across rows, so indices are
            // global. For example, row counts 10, 9, 7 give letters 0–25 and backspace 26, so
            // letters must have one more entry than there are keys.
            for (int x = 0; x < keyboardLayout.layouts[keyboardIndex].rows[y]; x++)
            {
                KeyboardLetterVisuals key = Instantiate(originalLetter);
                // After reparenting, scale and local position are forced to defaults so the row
                // decides placement.
                key.transform.SetParent(rows[y]);
                key.transform.localScale = Vector3.one;
                key.transform.localPosition = Vector3.zero;
                key.SetLetterVisuals(keyboardLayout.layouts[keyboardIndex].letters[i].letter, keyboardLayout.layouts[keyboardIndex].letters[i].value, i);
                // Each key's press goes through the private onPressed method into the shared
                // static event.
                key.onPressed += onPressed;
                keyboardLetters.Add(key);

                i++;
            }
        }
        backspace.SetLetterVisuals(keyboardLayout.layouts[keyboardIndex].letters[i].letter, keyboardLayout.layouts[keyboardIndex].letters[i].value, i);
        backspace.onPressed += onPressed;

        BoostersManager.OnActiveBooster += OnActiveBoosters;
    }

    private void OnDestroy()
    {
        BoostersManager.OnActiveBooster -= OnActiveBoosters;
    }

    private void onPressed(int index)
    {
        if (onKeyboardPressed != null)
            onKeyboardPressed.Invoke(index);
    }

    private void OnActiveBoosters(BackendBoosterTypes boosterType, Boosters boosters, int bonusKeyboard, int bonusWordfield, Color highlight)
    {
        // A value of -99 leaves all outlines as they are.
        if (bonusKeyboard == -99)
        {
            return;
        }

        // Backspace is not in keyboardLetters, so it is never outlined or cleared here.
        for (int i = 0; i < keyboardLetters.Count; i++)
        {
            if (i == bonusKeyboard)
            {
                keyboardLetters[i].SetOutline(true, highlight);
            }
            else
            {
                keyboardLetters[i].SetOutline(false);
            }
        }
    }
}
