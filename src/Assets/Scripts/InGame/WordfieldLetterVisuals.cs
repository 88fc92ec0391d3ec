/*
 * Manages one letter tile in the word field. It shows the letter and its value, leaving the value
 * blank when it is zero. It plays short iTween pop animations with fading overlays when a letter
 * is placed or removed. Its background takes the given color unless a booster outline has fixed
 * one. Taps are reported through the static onReleaseDrag event. The drag handlers do nothing, and
 * pointer down and up both set scale 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WordfieldLetterVisuals : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Text letterTXT;
    public Text valueTXT;
    public Image background;
    public Outline outline;
    public CanvasGroup placeOverlay;
    public CanvasGroup removeOverlay;

    string letter;
    int value;
    int index;

    /// <summary>
    /// The color from the last SetOutline call that passed one; SetSelectedLetter uses it while
    /// boosted is true.
    /// </summary>
    Color boostedColor;
    bool boosted;
    bool dragging;

    public delegate void WordfieldLetterReleaseDrag(Vector2 position, float distance, int index);
    public static event WordfieldLetterReleaseDrag onReleaseDrag;


    float scaleDown = 1F;
    float scaleUp = 1F;

    private void Awake()
    {
        // Hides the place overlay at start, because alpha 0 also deactivates its object.
        UpdatePlaceOverlayAlpha(0);
    }

    public void SetLetterVisuals(string letter, int value, int index)
    {
        this.letter = letter;
        this.value = value;
        this.index = index;

        letterTXT.text = letter.ToUpper();
        valueTXT.text = value.ToString();

        // A value of 0 shows no number.
        if(value == 0)
        {
            valueTXT.text = string.Empty;
        }
    }

    public void PlayPlaceAnimation()
    {
        // Any running tween is stopped and the tile snaps to rest before the new animation starts.
        CancelAnimations();
        // The tile starts at 1.2 and shrinks to 1 over 0.15 s while the place overlay fades from 1
        // to 0.
        transform.localScale = Vector3.one * 1.2F;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.15F, "easetype", iTween.EaseType.easeInQuad, "oncomplete", nameof(PlaceAnimationFinished)));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "easetype", iTween.EaseType.easeInQuad, "time", 0.15F, "onupdate", nameof(UpdatePlaceOverlayAlpha)));

    }
    private void PlaceAnimationFinished()
    {
        transform.localScale = Vector3.one;
        UpdatePlaceOverlayAlpha(0);
    }

    void UpdatePlaceOverlayAlpha(float val)
    {
        if(placeOverlay)
        {
            placeOverlay.alpha = val;
            // The overlay object is active only while its alpha is above 0.
            placeOverlay.gameObject.SetActive(val > 0);
        }
    }

    public void PlayRemoveAnimation()
    {
        CancelAnimations();
        // Removal mirrors placement: the tile starts small at 0.8 and grows back to 1 under a
        // fading remove overlay.
        transform.localScale = Vector3.one * 0.8F;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.15F, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", nameof(RemoveAnimationFinished)));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "easetype", iTween.EaseType.easeInQuad, "time", 0.15F, "onupdate", nameof(UpdateRemoveOverlayAlpha)));
    }

    public void CancelAnimations()
    {
        // Besides iTween.Stop, each iTween component on the object is marked not running.
        iTween.Stop(gameObject);
        iTween[] animations = GetComponents<iTween>();
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i].isRunning = false;
        }
        // Running both finish handlers leaves the tile at scale 1 with both overlays hidden,
        // whichever animation was interrupted.
        PlaceAnimationFinished();
        RemoveAnimationFinished();
    }

    private void RemoveAnimationFinished()
    {
        transform.localScale = Vector3.one;
        UpdateRemoveOverlayAlpha(0);
    }

    void UpdateRemoveOverlayAlpha(float val)
    {
        if(removeOverlay)
        {
            removeOverlay.alpha = val;
            removeOverlay.gameObject.SetActive(val > 0);
        }
    }

    public void SetSelectedLetter(Color col)
    {
        // A boosted tile ignores the passed color and keeps its booster color.
        if (boosted)
        {
            background.color = boostedColor;
        }
        else
        {
            background.color = col;
        }
    }

    public void Empty()
    {
        // Hides the tile's graphics without deactivating or destroying its GameObject.
        background.enabled = false;
        letterTXT.enabled = false;
        valueTXT.enabled = false;
    }

    
    public void Clean()
    {
        // Only tiles whose text is "." are destroyed; every other tile is left alone.
        if (letterTXT.text == ".")
            Destroy(gameObject);
    }


    public void SetOutline(bool state, Color? col = null)
    {
        outline.enabled = state;
        // Turning the outline off keeps the old boostedColor, but SetSelectedLetter ignores it
        // until boosted is true again.
        boosted = state;

        if (col != null)
            boostedColor = (Color)col;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * scaleDown;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * scaleUp;
    }

    public void OnBeginDrag(PointerEventData e)
    {
    }

    public void OnDrag(PointerEventData e)
    {
    }

    public void OnEndDrag(PointerEventData e)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click reports the tile's position, float.MaxValue as the distance, and the tile's
        // index.
        if (onReleaseDrag != null)
            onReleaseDrag.Invoke(transform.position, float.MaxValue, index);
    }
}
