// Stand-in for Unity's UnityEngine.UI package (Unity is not rebuilt): the UI components the game's scripts use.
// They hold their state (in serialized fields, so Instantiate copies it); nothing is drawn. A host clicks a button
// with button.onClick.Invoke(), or through ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Concrete here (abstract in Unity) so a scene placeholder can be made for a Graphic field.
	public class Graphic : UIBehaviour
	{
		[field: SerializeField] public virtual Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		[field: SerializeField] public virtual string text { get; set; } = "";
		[field: SerializeField] public int fontSize { get; set; } = 14;
		[field: SerializeField] public int resizeTextMaxSize { get; set; } = 40;
		[field: SerializeField] public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
	}

	public class Image : Graphic
	{
		[SerializeField] float m_FillAmount = 1f;
		[field: SerializeField] public Sprite sprite { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : Graphic
	{
		[field: SerializeField] public Texture texture { get; set; }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor;
	}

	public class Selectable : UIBehaviour
	{
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f) };
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && interactable)
				onClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class ScrollRect : UIBehaviour
	{
		[field: SerializeField] public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		[field: SerializeField] public float verticalNormalizedPosition { get; set; } = 1f;
	}

	public class Outline : UIBehaviour { }

	public class LayoutElement : UIBehaviour
	{
		[field: SerializeField] public float minHeight { get; set; } = -1f;
	}

	public class AspectRatioFitter : UIBehaviour
	{
		[field: SerializeField] public float aspectRatio { get; set; } = 1f;
	}
}
