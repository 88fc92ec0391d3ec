/*
 * Draws the word field from WordManager's events and keeps a short history of submitted words.
 * Word updates set each slot's character, score and selected colour, and place and remove events
 * start per-letter animations. OnFindClosestLetter answers WordManager's drag-snap query. On
 * submit the component clones its own GameObject under madeWords, reduces the clone to a static
 * copy with CleanWord, and removes the oldest copy once more than ten are held.
 */
using UnityEngine;

public class WordfieldVisuals : MonoBehaviour
{
    public WordfieldLetterVisuals[] letters;
    public Color selectedColor;
    public Color unselectedColor;
    public Color doubleColor;

    public Transform madeWords;

    private void Awake()
    {
        WordManager.OnUpdateWord += OnUpdateVisuals;
        WordManager.OnPlaceLetter += OnPlaceLetter;
        WordManager.OnRemoveLetter += OnRemoveLetter;
        GameManager.OnSubmitWord += OnSubmitWord;
        WordManager.OnFindClosestLetter += OnFindClosestLetter;
        BoostersManager.OnActiveBooster += OnActiveBoosters;
    }

    private void OnDestroy()
    {
        WordManager.OnUpdateWord -= OnUpdateVisuals;
        WordManager.OnPlaceLetter -= OnPlaceLetter;
        WordManager.OnRemoveLetter -= OnRemoveLetter;
        GameManager.OnSubmitWord -= OnSubmitWord;
        WordManager.OnFindClosestLetter -= OnFindClosestLetter;
        BoostersManager.OnActiveBooster -= OnActiveBoosters;
    }

    private void OnUpdateVisuals(string currentWord, int[] values, int[] selected)
    {
        for (int a = 0; a < letters.Length; a++)
        {
            // currentWord is indexed character by character, so it lines up with the slots only
            // when each layout letter is a single character.
            letters[a].SetLetterVisuals(currentWord[a].ToString(), values[a], a);
            bool isSelected = false;
            for (int i = 0; i < selected.Length; i++)
            {
                if (selected[i] == a)
                    isSelected = true;
            }
            if (isSelected)
                letters[a].SetSelectedLetter(selectedColor);
            else
                letters[a].SetSelectedLetter(unselectedColor);
        }
    }

    private void OnRemoveLetter(int pos)
    {
        if (pos >= 0 && pos < letters.Length)
        {
            letters[pos].PlayRemoveAnimation();
        }
    }

    private void OnPlaceLetter(int pos)
    {
        if (pos >= 0 && pos < letters.Length)
            letters[pos].PlayPlaceAnimation();
    }

    private void OnSubmitWord(int startIndex, int wordLength, int wordScore, int totalScore, bool doubleWord)
    {
        for (int a = 0; a < letters.Length; a++)
        {
            // Animations are cancelled before cloning, so the copy does not start in the middle of
            // a tween.
            letters[a].CancelAnimations();
        }
        // Instantiating the component copies its whole GameObject; the clone's Awake subscribes it
        // to the same events.
        var madeWord = Instantiate(this);
        madeWord.transform.SetParent(madeWords);
        madeWord.transform.localScale = Vector3.one;
        madeWord.transform.localPosition = transform.localPosition;
        madeWord.CleanWord(startIndex, wordLength);
        if (madeWords.childCount > 10)
        {
            // Destroy takes effect at the end of the frame, after the child count has gone over
            // ten.
            Destroy(madeWords.GetChild(0).gameObject);
        }
        if (doubleWord)
        {
            madeWord.DoubleWord();
        }
    }

    /// <summary>
    /// Computes the number of slots after the word; for example, startIndex 3 and length 4 on 12
    /// letters leave 5. Leading and trailing blank children are added from an emptied template, and
    /// the letter scripts are removed from every child.
    /// </summary>
    public void CleanWord(int startIndex, int wordLength)
    {
        int emptyAfter = letters.Length - startIndex - wordLength;
        WordfieldLetterVisuals emptyLetter = Instantiate(letters[0]);
        emptyLetter.Empty();
        for (int a = 0; a < letters.Length; a++)
        {
            letters[a].Clean();
            // Destroys only the WordfieldLetterVisuals component; its GameObject stays in the
            // layout.
            Destroy(letters[a]);
        }
        for (int a = 0; a < startIndex; a++)
        {
            var t = Instantiate(emptyLetter);
            t.transform.SetParent(transform);
            t.transform.localScale = Vector3.one;
            t.transform.SetAsFirstSibling();
            Destroy(t);
        }
        for (int a = 0; a < emptyAfter; a++)
        {
            var t = Instantiate(emptyLetter);
            t.transform.SetParent(transform);
            t.transform.localScale = Vector3.one;
            Destroy(t);
        }
        Destroy(emptyLetter.gameObject);
        // Removing this component at once runs OnDestroy, which unsubscribes the events registered
        // by the clone's Awake, so the copy stops reacting to later words.
        DestroyImmediate(this);
    }

    public void DoubleWord()
    {
        for (int a = 0; a < letters.Length; a++)
        {
            letters[a].SetSelectedLetter(doubleColor);
        }
    }

    /// <summary>
    /// Compares world positions in 2D. For example, with a snap distance of 50, the nearest letter
    /// at 40 returns its index, and at 60 it returns -1.
    /// </summary>
    private int OnFindClosestLetter(Vector2 position, float snapDistance)
    {
        float distance, closestDistance = float.MaxValue;
        int i, closest = -1;
        for (i = 0; i < letters.Length; i++)
        {
            distance = Vector2.Distance(position, letters[i].transform.position);

            if (distance < closestDistance)
            {
                closest = i;
                closestDistance = distance;
            }
        }
        if (closestDistance > snapDistance)
            return -1;
        return closest;
    }

    private void OnActiveBoosters(LetrzBackend.BackendBoosterTypes boosterType, Boosters boosters, int bonusKeyboard, int bonusWordfield, Color highlight)
    {
        // -99 means the wordfield bonus is unchanged, so the outlines are left as they are.
        if (bonusWordfield == -99)
            return;

        for (int a = 0; a < letters.Length; a++)
        {
            if (a == bonusWordfield)
                letters[a].SetOutline(true, highlight);
            else
                letters[a].SetOutline(false);
        }
    }
}
