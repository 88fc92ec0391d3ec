/*
 * Keeps the twelve-slot word board that the player fills from the keyboard or by dragging, and
 * publishes its state to the visuals through static events. OnStartGame places the round's two
 * letters as "original" entries at fixed slots and subscribes to keyboard, drag, submit and
 * booster events. Each typed letter goes through FindLetterPosition, which checks it against the
 * first original slot and so decides whether to confirm an original or insert to its left or
 * right; placeLetter then moves existing entries to make room. Every change ends in SendWord,
 * which rebuilds the word string, the per-slot scores and the original positions. Backspace
 * removes letters from the right and rebuilds the board once only the originals are left.
 */
using Facebook.Unity;
using GarraliaAudioManager;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class WordManager : MonoBehaviour
{
    /// <summary>
    /// One board slot: an index into the current layout's letters (-1 when empty), whether it holds
    /// one of the round's starting letters, and whether the player has matched that starting
    /// letter.
    /// </summary>
    [System.Serializable]
    public class letter
    {
        public int index;
        public bool original;
        public bool originalFound;
    }

    /// <summary>
    /// CreateValues sizes its array by this constant while the other loops use letterBoard.Length;
    /// the two agree because CreateEmptyBoard creates exactly this many slots.
    /// </summary>
    public const int BOARDLENGTH = 12;

    private letter[] letterBoard;
    /// <summary>
    /// Paired by position with selectedPositions: OnStartGame overwrites both letters, and the
    /// first goes to slot 4 and the second to slot 7.
    /// </summary>
    private int[] selectedLetters = new int[] { 8, 14 };
    private int[] selectedPositions = new int[] { 4, 7 };
    private Boosters boosters;
    /// <summary>
    /// -1 means no bonus slot or bonus key; OnActiveBooster sets these.
    /// </summary>
    private int bonusWordfield = -1;
    private int bonusKeyboard = -1;
    [Header("Snap Distance")]
    [SerializeField]
    private Transform snapDistanceStartHelper, snapDistanceEndHelper;
    /// <summary>
    /// Fallback value only: Awake replaces it with the distance between the two helper transforms,
    /// so the snap radius follows the scene layout.
    /// </summary>
    private float snapDistance = 50;

    private Keyboard keyboardLayout;
    private int currentKeyboardIndex;

    /// <summary>
    /// Copy of the word taken at the first backspace of a deletion run; it is non-empty while such
    /// a run is in progress, and typing a letter clears it. It makes a run send a single
    /// DeletedWord event.
    /// </summary>
    private string backspacedWord = string.Empty;
    /// <summary>
    /// A letter dragged out of the word field by more than this distance, in either direction, is
    /// removed.
    /// </summary>
    private float breakDistance = 100.0f;

    public delegate void UpdateWord(string currentWord, int[] values, int[] selected);
    public static event UpdateWord OnUpdateWord;

    public delegate void PlaceLetterDelegate(int index);
    public static event PlaceLetterDelegate OnPlaceLetter;

    public static event PlaceLetterDelegate OnRemoveLetter;

    /// <summary>
    /// Because this is a multicast delegate, only the value returned by the last subscriber reaches
    /// WordManager.
    /// </summary>
    public delegate int FindClosestLetter(Vector2 position, float snapDistance);
    public static event FindClosestLetter OnFindClosestLetter;

    private void Awake()
    {
        keyboardLayout = Keyboard.Current;
        // Every index stored on the board refers to the letters of this layout, chosen from
        // PlayerPrefs and defaulting to 0.
        currentKeyboardIndex = PlayerPrefs.GetInt("currentKeyboardIndex", 0);

        GameManager.OnStartGame += OnStartGame;
        HeaderManager.OnBack += HeaderManager_OnBack;
        BackButton.OnBack += BackButton_OnBack;

        snapDistance = Vector3.Distance(snapDistanceStartHelper.position, snapDistanceEndHelper.position);
    }

    private bool BackButton_OnBack()
    {
        return true;
    }

    private bool HeaderManager_OnBack()
    {
        return true;
    }

    /// <summary>
    /// Tells FillNewLetter whether the typed letter confirmed an original, must go left or right of
    /// the first original, or cannot be placed because there are no originals.
    /// </summary>
    private enum FindLetterPositionResults
    {
        OriginalFound,
        OriginalAlreadyFound,
        OriginalNotFound,
        Invalid
    }

    /// <summary>
    /// Input handlers are subscribed here rather than in Awake, so keyboard and drag input has no
    /// effect before a game starts.
    /// </summary>
    private void OnStartGame(string letter1, string letter2)
    {
        KeyboardManager.onKeyboardPressed += onKeyboardPressed;

        // If a letter is not found in the layout, LetterToIndex returns -1 and that original slot
        // then counts as empty.
        selectedLetters[0] = LetterToIndex(letter1);
        selectedLetters[1] = LetterToIndex(letter2);
        CreateEmptyBoard();
        SendWord();

        GameManager.OnSubmitWordFinished += OnSubmitWordFinished;

        KeyboardLetterVisuals.onReleaseDrag += KeyboardOnReleaseDrag;
        WordfieldLetterVisuals.onReleaseDrag += WordfieldOnReleaseDrag;
        BoostersManager.OnActiveBooster += OnActiveBooster;
    }

    private void OnDestroy()
    {
        GameManager.OnSubmitWordFinished -= OnSubmitWordFinished;

        KeyboardManager.onKeyboardPressed -= onKeyboardPressed;

        KeyboardLetterVisuals.onReleaseDrag -= KeyboardOnReleaseDrag;
        WordfieldLetterVisuals.onReleaseDrag -= WordfieldOnReleaseDrag;
        BoostersManager.OnActiveBooster -= OnActiveBooster;
        GameManager.OnStartGame -= OnStartGame;
        HeaderManager.OnBack -= HeaderManager_OnBack;
        BackButton.OnBack -= BackButton_OnBack;
    }

    /// <summary>
    /// Linear search over the current layout that ignores case; it returns the first matching
    /// position, or -1 when there is none.
    /// </summary>
    private int LetterToIndex(string letter)
    {
        for (int a = 0; a < keyboardLayout.layouts[currentKeyboardIndex].letters.Length; a++)
        {
            if (keyboardLayout.layouts[currentKeyboardIndex].letters[a].letter.ToUpper() == letter.ToUpper())
                return a;
        }
        return -1;
    }

    private void SendRemoveLetter(int position)
    {
        if (OnRemoveLetter != null)
            OnRemoveLetter(position);
    }

    private void SendPlaceLetter(int position)
    {
        if (OnPlaceLetter != null)
            OnPlaceLetter(position);
    }

    private void SendWord()
    {
        if (OnUpdateWord != null)
        {
            OnUpdateWord(CreateWord(), CreateValues(), CreatePositions());
        }
    }

    /// <summary>
    /// One layout letter string per slot and '.' for an empty slot; for example, originals A and B
    /// alone give "....A..B....".
    /// </summary>
    private string CreateWord()
    {
        string word = string.Empty;
        for (int b = 0; b < letterBoard.Length; b++)
        {
            if (letterBoard[b].index == -1)
                word += ".";
            else
                word += keyboardLayout.layouts[currentKeyboardIndex].letters[letterBoard[b].index].letter;
        }
        return word;
    }

    /// <summary>
    /// Starts from the layout value, then multiplies by the keyboard bonus when the slot holds the
    /// bonus key and by the wordfield bonus when the slot is the bonus slot. Both can apply: a
    /// value of 3 with multipliers 2 and 3 gives 18. boosters is read only when a bonus index
    /// matches, which cannot happen while both are still -1.
    /// </summary>
    private int[] CreateValues()
    {
        int[] values = new int[BOARDLENGTH];
        for (int b = 0; b < letterBoard.Length; b++)
        {
            if (letterBoard[b].index == -1)
                values[b] = 0;
            else
            {
                values[b] = keyboardLayout.layouts[currentKeyboardIndex].letters[letterBoard[b].index].value;
                if (bonusKeyboard == letterBoard[b].index)
                    values[b] = values[b] * boosters.boosters[boosters.GetBooster(LetrzBackend.BackendBoosterTypes.KeyboardBonus)].multiplier;
                if (bonusWordfield == b)
                    values[b] = values[b] * boosters.boosters[boosters.GetBooster(LetrzBackend.BackendBoosterTypes.WordfieldBonus)].multiplier;
            }
        }
        return values;
    }

    /// <summary>
    /// Slots of the original letters from left to right; WordfieldVisuals colours these as
    /// selected.
    /// </summary>
    private int[] CreatePositions()
    {
        List<int> positions = new List<int>();
        for (int b = 0; b < letterBoard.Length; b++)
        {
            if (letterBoard[b].original)
                positions.Add(b);
        }
        return positions.ToArray();
    }

    private void CreateEmptyBoard()
    {
        // New letter objects every time, so all found flags start out false.
        letterBoard = new letter[BOARDLENGTH];
        for (int a = 0; a < letterBoard.Length; a++)
        {
            letterBoard[a] = new letter();
            letterBoard[a].index = -1;
            for (int i = 0; i < selectedPositions.Length; i++)
            {
                if (selectedPositions[i] == a)
                {
                    letterBoard[a].index = selectedLetters[i];
                    letterBoard[a].original = true;
                }
            }
        }
    }

    private void onKeyboardPressed(int index)
    {
        if (keyboardLayout.layouts[currentKeyboardIndex].letters[index].backspace)
        {
            Backspace();
            return;
        }

        FillNewLetter(index);

    }

    /// <summary>
    /// Clearing backspacedWord makes the next backspace run take a new copy of the word.
    /// </summary>
    private void FillNewLetter(int index)
    {
        int position;
        backspacedWord = string.Empty;
        switch (FindLetterPosition(index, out position))
        {
            case FindLetterPositionResults.OriginalNotFound:
                // The first original is still unmatched and differs from the key, so the letter is
                // inserted to its left.
                position = placeLetterPosition(index, -1);
                break;
            case FindLetterPositionResults.OriginalAlreadyFound:
                // The first original is already matched, so the letter is inserted to its right.
                position = placeLetterPosition(index, 1);
                break;
            case FindLetterPositionResults.OriginalFound:
                break;
            default:
                return;
        }
        // Only the OriginalFound case can land on an original here, because placeLetterPosition
        // returns the slot of a new non-original letter or -1.
        if (position != -1 && letterBoard[position].original)
        {
            TrimPrecedingSpaces();
        }
        // A position of -1 is passed on as it is; WordfieldVisuals ignores positions outside its
        // range.
        SendPlaceLetter(position);
        SendWord();
    }

    /// <summary>
    /// Only the first original slot on the board decides the result: an unmatched one gives Found
    /// if it equals the key and is marked, otherwise NotFound. A matched one gives AlreadyFound
    /// whatever the later originals hold.
    /// </summary>
    private FindLetterPositionResults FindLetterPosition(int characterIndex, out int wordFieldIndex)
    {
        wordFieldIndex = 0;
        for (int a = 0; a < letterBoard.Length; a++)
        {
            wordFieldIndex = a;
            if (letterBoard[a].original)
            {
                if (letterBoard[a].originalFound == true)
                {
                    for (int i = a + 1; i < letterBoard.Length; i++)
                    {
                        if (letterBoard[i].original && letterBoard[i].originalFound == true)
                        {
                            wordFieldIndex = i;
                            return FindLetterPositionResults.OriginalAlreadyFound;
                        }
                    }

                    return FindLetterPositionResults.OriginalAlreadyFound;
                }
                else
                {
                    if (letterBoard[a].index == characterIndex)
                    {
                        letterBoard[a].originalFound = true;
                        wordFieldIndex = a;
                        return FindLetterPositionResults.OriginalFound;
                    }
                    else
                        return FindLetterPositionResults.OriginalNotFound;
                }
            }
        }

        return FindLetterPositionResults.Invalid;
    }

    /// <summary>
    /// The anchor is always the first original slot. After placeLetter runs, the board is searched
    /// by reference for the new letter object, and -1 means it was never stored: the board was
    /// full, or an original was matched in its place.
    /// </summary>
    private int placeLetterPosition(int index, int direction)
    {
        for (int a = 0; a < letterBoard.Length; a++)
        {
            if (letterBoard[a].original)
            {
                letter l = new letter();
                l.index = index;
                placeLetter(l, a, direction);
                {
                    for (int j = 0; j < letterBoard.Length; j++)
                    {
                        if (object.ReferenceEquals(letterBoard[j], l))
                        {
                            return j;
                        }
                    }

                    return -1;
                }
            }


        }
        return -1;
    }

    /// <summary>
    /// Inserts letter next to position in the given direction, recursing as entries are moved. It
    /// returns without change when no slot anywhere is empty.
    /// </summary>
    private void placeLetter(letter letter, int position, int direction)
    {
        int availableSlots = 0;
        for (int a = 0; a < letterBoard.Length; a++)
        {
            if (letterBoard[a].index == -1)
                availableSlots++;
        }
        if (availableSlots == 0)
            return;

        if (position + direction >= 0 && position + direction < letterBoard.Length)
        {
            if (letterBoard[position + direction].index == -1)
            {
                // When typed letters already sit further right, the insertion continues from the
                // first of them, so new letters follow those typed before them instead of filling
                // the first gap.
                if (direction == 1)
                {
                    for (int a = (position + direction) + 1; a < letterBoard.Length; a++)
                    {
                        if (letterBoard[a].index != -1 && !letterBoard[a].original)
                        {
                            placeLetter(letter, a, direction);
                            return;

                        }
                    }

                    // If the next unmatched original to the right equals the letter, that original
                    // is swapped left into the target slot and marked found, so no duplicate is
                    // added and the new letter object is dropped. Only the first unmatched
                    // original is checked.
                    for (int a = position + direction; a < letterBoard.Length; a++)
                    {
                        if (letterBoard[a].original && letterBoard[a].originalFound == false)
                        {
                            if (letterBoard[a].index == letter.index)
                            {
                                var temp = letterBoard[a];
                                letterBoard[a] = letterBoard[position + direction];
                                letterBoard[position + direction] = temp;
                                letterBoard[position + direction].originalFound = true;

                                SendPlaceLetter(position + direction);

                                return;
                            }
                            else
                                break;
                        }
                    }
                }
                else
                {
                    // Packs the letter against the nearest occupied slot to the left of the
                    // target; slot 0 is never examined, and when no slot is occupied the letter
                    // falls through to the target slot.
                    for (int a = 1; a < position + direction; a++)
                    {
                        if (position + direction - a >= 0)
                        {
                            if (letterBoard[position + direction - a].index != -1)
                            {
                                letterBoard[(position + direction - a) + 1] = letter;
                                return;
                            }
                        }
                    }
                }
                letterBoard[position + direction] = letter;
                return;
            }
            else
            {
                // The target holds the matching unmatched original, so that original is confirmed
                // and the new letter is dropped.
                if (letterBoard[position + direction].index == letter.index && letterBoard[position + direction].original == true && letterBoard[position + direction].originalFound == false)
                {
                    letterBoard[position + direction].originalFound = true;
                    SendPlaceLetter(position + direction);
                    return;
                }
                else if (letterBoard[position + direction].index != letter.index && letterBoard[position + direction].original == true && letterBoard[position + direction].originalFound == false)
                {
                    letter temp = letterBoard[position + direction];
                    letterBoard[position + direction] = letter;
                    placeLetter(temp, position + direction, direction);
                    return;
                }
                else if (direction == -1)
                {
                    letter temp = letterBoard[position + direction];
                    letterBoard[position + direction] = letter;
                    placeLetter(temp, position + direction, direction);
                    return;
                }
                else if (direction == 1)
                {
                    placeLetter(letter, position + direction, direction);
                    return;
                }
            }
        }
        else
        {
            // Past the left edge, the letter goes into slot 0 and each occupied slot shifts one
            // step right up to the first empty slot, which takes the last displaced entry.
            if (direction == -1)
            {
                for (int a = 0; a < letterBoard.Length; a++)
                {
                    if (letterBoard[a].index != -1)
                    {
                        var temp = letterBoard[a];
                        letterBoard[a] = letter;
                        letter = temp;
                    }
                    else
                    {
                        letterBoard[a] = letter;
                        return;
                    }
                }
            }
            else if (direction == 1)
            {
                // Past the right edge, the same happens as a mirror image, starting from the last
                // slot and shifting left.
                for (int a = letterBoard.Length - 1; a > -1; a--)
                {
                    if (letterBoard[a].index != -1)
                    {
                        var temp = letterBoard[a];
                        letterBoard[a] = letter;
                        letter = temp;
                    }
                    else
                    {
                        letterBoard[a] = letter;
                        return;
                    }
                }
            }
        }
    }

    private void Backspace()
    {
        // The count includes the originals, so with both originals present a board with no typed
        // letters counts 2.
        int filledLetters = 0;
        for (int a = 0; a < letterBoard.Length; a++)
        {
            if (letterBoard[a].index >= 0)
                filledLetters++;
        }

        if (backspacedWord == string.Empty && filledLetters > 2)
            backspacedWord = CreateWord();

        // Scans from the right. It un-matches the last matched original but leaves its letter in
        // place, or clears the last typed letter. Unmatched originals are skipped.
        for (int a = letterBoard.Length - 1; a > -1; a--)
        {
            if (letterBoard[a].index == -1)
                continue;
            else if (letterBoard[a].original == true && letterBoard[a].originalFound == true)
            {
                letterBoard[a].originalFound = false;
                SendRemoveLetter(a);
                break;
            }
            else if (letterBoard[a].original == false)
            {
                filledLetters--;
                letterBoard[a].index = -1;
                SendRemoveLetter(a);
                break;
            }

        }

        TrimPrecedingSpaces();

        // At two or fewer, no typed letters remain when both originals are present; the board is
        // then rebuilt, which also resets the found flags. The DeletedWord event is sent only if
        // this run started with more than two letters.
        if (filledLetters <= 2)
        {
            if (backspacedWord != string.Empty)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("Type", "Backspace");
                Analytics.CustomEvent("DeletedWord", parameters);
                backspacedWord = string.Empty;
            }
            ClearBoard(false);
        }
        else
            SendWord();

    }

    /// <summary>
    /// Closes gaps to the left of the first original by shifting the index values of slots 0..a one
    /// step right until slot a is filled. For example, X at 1, a gap at 2 and Y at 3 become X at 2
    /// and Y at 3. If no slot is original, pos stays 0 and nothing moves.
    /// </summary>
    private void TrimPrecedingSpaces()
    {
        int pos = 0;
        for (int a = 0; a < letterBoard.Length; a++)
        {
            if (letterBoard[a].original)
            {
                pos = a;
                break;
            }
        }

        for (int a = pos - 1; a >= 0; a--)
        {
            while (letterBoard[a].index == -1)
            {
                int b = 0;
                for (int i = 0; i < a; i++)
                {
                    if (letterBoard[i].index != -1)
                    {
                        b++;
                        break;
                    }
                }
                // Stops when nothing left of slot a is occupied, since further shifting would
                // never fill it.
                if (b <= 0)
                    break;

                for (int i = a; i >= 0; i--)
                {
                    if (i > 0)
                        letterBoard[i].index = letterBoard[i - 1].index;
                    else
                        letterBoard[i].index = -1;
                }

            }
        }

    }

    private void OnSubmitWordFinished()
    {
        ClearBoard();
    }

    /// <summary>
    /// Sends analytics only when asked to; Backspace passes false because it sends its own event.
    /// </summary>
    public void ClearBoard(bool sendToAnalytics = false)
    {
        if (sendToAnalytics)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Type", "Button");
            Analytics.CustomEvent("DeletedWord", parameters);
        }

        CreateEmptyBoard();
        SendWord();
    }

    /// <summary>
    /// Drops a dragged keyboard letter into the closest slot within snapDistance; originals cannot
    /// be overwritten, but an occupied typed slot is replaced.
    /// </summary>
    private void KeyboardOnReleaseDrag(Vector2 position, int index)
    {
        int slot = -1;
        if (OnFindClosestLetter != null)
            slot = OnFindClosestLetter(position, snapDistance);
        if (slot == -1)
            return;

        if (letterBoard[slot].original == true)
            return;

        letterBoard[slot].index = index;

        // Every original left of the drop slot is marked found, so dropping past an original
        // counts it as used.
        for (int i = 0; i < slot; i++)
        {
            if (letterBoard[i].original == true)
                letterBoard[i].originalFound = true;
        }

        SendPlaceLetter(slot);
        SendWord();
    }

    /// <summary>
    /// Sending the word even when nothing is removed redraws the slot, which puts a short drag back
    /// where it was.
    /// </summary>
    private void WordfieldOnReleaseDrag(Vector2 position, float distance, int index)
    {
        if (Mathf.Abs(distance) > breakDistance && !letterBoard[index].original)
        {
            letterBoard[index].index = -1;
            SendRemoveLetter(index);
        }

        SendWord();
    }

    /// <summary>
    /// -99 leaves that bonus unchanged; the boosters reference is replaced on every call.
    /// </summary>
    private void OnActiveBooster(LetrzBackend.BackendBoosterTypes boosterType, Boosters boosters, int bonusKeyboard, int bonusWordfield, Color highlight)
    {
        this.boosters = boosters;
        if (bonusKeyboard != -99)
            this.bonusKeyboard = bonusKeyboard;
        if (bonusWordfield != -99)
            this.bonusWordfield = bonusWordfield;

        SendWord();
    }
}
