/*
 * Raises the static onRelease event each time a drag on this object ends; the main menu uses it to
 * refresh.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ReleaseScrollList : MonoBehaviour, IEndDragHandler
{
    public delegate void ReleaseScroll();
    public static event ReleaseScroll onRelease;

    #region Interface Implementation
        
    public void OnEndDrag(PointerEventData eventData)
    {
        if (onRelease != null) onRelease();
    }
    #endregion
}
