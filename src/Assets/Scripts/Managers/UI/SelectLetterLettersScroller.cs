/*
 * Builds a vertical picker of 26 items labelled A to Z, where each item's sibling index equals its
 * letter offset from 'A'. After a drag, Update waits until the scroll velocity drops to the
 * threshold. It then snaps to the item nearest the snap marker and disables itself until the next
 * drag begins. Each snap, whether from inertia, a tap or SnapToCharacter, raises OnLetterSelected
 * with that letter.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectLetterLettersScroller : MonoBehaviour
{
    public ScrollRect scrollRect;
    public GameObject itemPrefab;
    public Transform itemsContainer;
    public Transform itemSnapPosition;
    public float snapVelocityThreshold;
    public float snapTweenDuration;

    /// <summary>
    /// Set and cleared by the drag triggers; while true, Update and SnapToItem do nothing.
    /// </summary>
    bool isDragging;

    public event Action<string> OnLetterSelected;

    void Awake()
    {
        SetupItems();
        SetupEventTriggers();
    }

    void SetupEventTriggers()
    {
        var trigger = scrollRect.gameObject.AddComponent<EventTrigger>();

        var entryBeginDrag = new EventTrigger.Entry();
        entryBeginDrag.eventID = EventTriggerType.BeginDrag;
        entryBeginDrag.callback = new EventTrigger.TriggerEvent();
        // Starting a drag stops any running snap tween and re-enables the component, since the
        // last snap disabled Update.
        entryBeginDrag.callback.AddListener(a => {
            CancelSnap();
            isDragging = true;
            enabled = true;
        });
        trigger.triggers.Add(entryBeginDrag);

        var entryEndDrag = new EventTrigger.Entry();
        entryEndDrag.eventID = EventTriggerType.EndDrag;
        entryEndDrag.callback = new EventTrigger.TriggerEvent();
        entryEndDrag.callback.AddListener(a => {
            isDragging = false;
        });
        trigger.triggers.Add(entryEndDrag);
    }

    void SetupItems()
    {
        const int ATOZ_START = 'A';

        for (int i = 0; i < 26; ++i)
        {
            var item = Instantiate(itemPrefab);
            var itemTransform = item.transform;
            itemTransform.SetParent(itemsContainer);
            itemTransform.localScale = Vector3.one;

            string letter = ((char)(ATOZ_START + i)).ToString();

            item.GetComponentInChildren<Text>().text = letter;
            item.name = letter;

            item.SetActive(true);
        }

        // The template is detached at once, not just destroyed, so childCount and sibling indices
        // cover only the 26 letters.
        if (itemPrefab.transform.parent == itemsContainer.transform)
        {
            itemPrefab.transform.SetParent(null);
            Destroy(itemPrefab);
        }
    }

    void Update()
    {
        if (isDragging)
            return;

        // Snapping waits until inertia slows to the threshold and then picks the child nearest the
        // snap marker.
        if (Mathf.Abs(scrollRect.velocity.y) <= snapVelocityThreshold)
        {
            float nearestDistance = float.MaxValue;

            Transform nearestTransform = null;

            for (int i = 0; i < itemsContainer.childCount; ++i)
            {
                var itemTransform = itemsContainer.GetChild(i).transform;
                float dist = Vector2.Distance(itemTransform.position, itemSnapPosition.position);

                if (dist < nearestDistance)
                {
                    nearestTransform = itemTransform;
                    nearestDistance = dist;
                }
            }

            SnapToItem(nearestTransform.gameObject, true);
        }
    }

    void CancelSnap()
    {
        iTween.Stop(gameObject);
    }

    void SnapToItem(GameObject item, bool tween = true)
    {
        if (isDragging)
            return;

        CancelSnap();
        scrollRect.velocity = Vector2.zero;
        // Disabling stops Update from snapping again every frame until a drag re-enables it.
        enabled = false;
        // With 26 items the spacing is 1/25 = 0.04. Index 0 ('A') maps to normalized position 1 at
        // the top, and index 25 ('Z') maps to 0.
        float spacing = 1f / (itemsContainer.childCount - 1);

        float snapDestNorm = 1f - (item.transform.GetSiblingIndex() * spacing);

        var scrollPosDiff = Mathf.Abs(scrollRect.verticalNormalizedPosition - snapDestNorm);

        // The tween time scales with the distance still to cover, up to half an item. A gap of
        // 0.01 takes half of snapTweenDuration, and any gap of 0.02 or more takes all of it.
        float duration = snapTweenDuration * Mathf.Clamp01(scrollPosDiff / (spacing * 0.5f));

        if (tween && duration > 0f)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "time", duration,
                "from", scrollRect.verticalNormalizedPosition,
                "to", snapDestNorm,
                "onupdate", "UpdateScrollRectPos"
            ));
        }
        else
            UpdateScrollRectPos(snapDestNorm);

        char letter = (char)('A' + item.transform.GetSiblingIndex());

        if (OnLetterSelected != null)
            OnLetterSelected(letter.ToString());
    }

    void UpdateScrollRectPos(float val)
    {
        scrollRect.verticalNormalizedPosition = val;
    }

    public void SnapToCharacter(string letter)
    {
        if (!string.IsNullOrEmpty(letter))
        {
            // Expects an uppercase letter. 'a' gives index 32, which is out of range, so nothing
            // snaps.
            int index = letter[0] - 'A';
            if (index >= 0 && index < itemsContainer.childCount)
                SnapToItem(itemsContainer.GetChild(index).gameObject, false);
        }
    }

    public void ClickedLetterItem(GameObject item)
    {
        // Taps snap with a tween but are ignored while dragging.
        SnapToItem(item);
    }
}
