/*
 * Handles one key of the on-screen keyboard. It shows the key's letter and value and reports taps
 * through the instance event onPressed with the key's index. Pressing scales the key up and shows
 * a down-state overlay, which clears a few frames after release. Dragging spawns a floating copy
 * that follows the pointer; on release, the static onReleaseDrag event gets the copy's position
 * and the key's index, and the copy is destroyed. SetOutline toggles an outline and tints the
 * button, restoring the color cached in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class KeyboardLetterVisuals : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Text letterTXT;
    public Text valueTXT;
    public Button button;
    public GameObject outline;

    [Header("DownState")]
    public GameObject downState;
    public Text downStateLetter;

    private string letter;
    private int value;
    private int index;
    /// <summary>
    /// A value of -1 means idle. OnPointerUp sets the counter to 6 and Update counts it down,
    /// resetting the press visuals when it reaches 0.
    /// </summary>
    private int frameCounter;

    public delegate void KeyboardLetterPressed(int index);
    public event KeyboardLetterPressed onPressed;

    public delegate void KeyboardLetterReleaseDrag(Vector2 position, int index);
    /// <summary>
    /// The event is static, so one subscription receives drag releases from every key.
    /// </summary>
    public static event KeyboardLetterReleaseDrag onReleaseDrag;

    private float scaleLarge = 1.2F;
    private float scaleSmall = 1F;

    private Color cachedColor;
    private KeyboardLetterVisuals dragDuplicate;
    /// <summary>
    /// This is non-null only while a drag copy exists; ButtonClick ignores clicks during that time.
    /// </summary>
    private RectTransform dragTrans;

    public void SetLetterVisuals(string letter, int value, int index)
    {
        this.letter = letter;
        this.value = value;
        this.index = index;

        // The text fields are optional, and each write is skipped when its field is unassigned.
        if(letterTXT)
            letterTXT.text = letter.ToUpper();

        if(valueTXT)
            valueTXT.text = value.ToString();

        // Copies the already upper-cased letter text.
        if(downStateLetter && letterTXT)
            downStateLetter.text = letterTXT.text;

        downState.SetActive(false);
    }

    private void Start()
    {
        // SetOutline restores this color when it is called without one.
        cachedColor = button.colors.normalColor;
    }


    public void ButtonClick()
    {
        // A click is ignored while a drag copy exists.
        if (dragTrans)
            return;

        if(onPressed != null)
            onPressed.Invoke(index);

        // The click sound plays even when nothing is subscribed to onPressed.
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX, null, 1, false, null);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = (Vector3.one * scaleLarge);
        downState.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        frameCounter = 6;
    }

    private void Update()
    {
        // The counter starts at 0, so the first Update drops it to -1 and resets the press state
        // once.
        if (frameCounter <= -1)
            return;

        if (frameCounter >= 0)
            --frameCounter;

        // After a release the counter goes 6, 5, …, 0, so the reset happens on the sixth Update.
        if (frameCounter <= 0)
            ResetPressState();
    }

    private void ResetPressState()
    {
        frameCounter = -1;
        transform.localScale = (Vector3.one * scaleSmall);
        downState.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        ResetPressState();

        // Clones this whole key, including this component, to serve as the floating drag copy.
        dragDuplicate = Instantiate(this);
        dragTrans = dragDuplicate.transform as RectTransform;
        // Moves the copy from the key's row to the root transform, keeping its on-screen position
        // and size.
        dragTrans.SetParent(transform.root);
        dragTrans.position = transform.position;
        dragTrans.localScale = transform.localScale;
        dragTrans.sizeDelta = (transform as RectTransform).sizeDelta;

        // Gives the copy the enlarged pressed scale but hides its down-state overlay.
        dragDuplicate.OnPointerDown(eventData);
        dragDuplicate.downState.SetActive(false);

        UpdateDragTransPosition(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        UpdateDragTransPosition(eventData);
    }

    private void UpdateDragTransPosition(PointerEventData eventData)
    {
        Vector3 newWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
        dragTrans.position = new Vector3(newWorldPos.x, newWorldPos.y, dragTrans.position.z);
        // Lifts the copy above the pointer by 0.75 of its height (half the height times 1.5); a
        // height of 100 moves it up 75 units.
        dragTrans.localPosition += Vector3.up * (dragTrans.rect.height / 2.0f * 1.5f);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        UpdateDragTransPosition(eventData);

        if (onReleaseDrag != null)
            onReleaseDrag.Invoke(dragTrans.position, index);

        GameObject.Destroy(dragTrans.gameObject);
        // Clearing this lets ButtonClick respond to later taps.
        dragTrans = null;
    }

    public void SetOutline(bool state, Color? col = null)
    {
        // The outline visibility and the tint are set independently: a color can be applied with
        // the outline hidden.
        outline.SetActive(state);

        var colors = button.colors;

        if (col == null)
        {
            colors.normalColor = cachedColor;
            colors.highlightedColor = cachedColor;
        }
        else
        {
            colors.normalColor = (Color)col;
            colors.highlightedColor = (Color)col;
        }

        button.colors = colors;
    }
}
