// Stand-in for Unity's UnityEngine.EventSystems (Unity is not rebuilt): the handler interfaces, event data,
// EventSystem, ExecuteEvents and EventTrigger the game's scripts use. Nothing is drawn, so a raycast hits only
// what the host seeds: eventSystem.RaycastHits (stand-in only) lists the GameObjects RaycastAll reports, in order.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour { }

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is ignored here. Unity keeps it so that the data can report
		/// its input module and selected object.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		public readonly List<GameObject> RaycastHits = new List<GameObject>();

		public static EventSystem current
		{
			get { m_EventSystems.RemoveAll(e => e == null); return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
			set { m_EventSystems.Remove(value); if (value != null) m_EventSystems.Insert(0, value); }
		}

		void OnEnable() { if (!m_EventSystems.Contains(this)) m_EventSystems.Add(this); }

		void OnDisable() { m_EventSystems.Remove(this); }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var go in RaycastHits)
				if (go != null && go.activeInHierarchy)
					raycastResults.Add(new RaycastResult { gameObject = go });
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);

		// Calls functor on every active and enabled component of target that handles T; true if there was one.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			var handlers = new List<T>();
			foreach (var c in target.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
					handlers.Add(h);
			// A handler that throws ends this loop, and the exception reaches the caller. Unity
			// catches it, logs it and goes on to the next handler.
			foreach (var h in handlers)
				functor(h, eventData);
			return handlers.Count > 0;
		}
	}

	/// <summary>
	/// These numbers match Unity's, but only six types exist, and EventTrigger below answers only
	/// these six. Unity's enter, exit, drop, scroll, select, submit and other trigger types are
	/// absent.
	/// </summary>
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, BeginDrag = 13, EndDrag = 14 }

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] List<Entry> m_Delegates;

		public List<Entry> triggers { get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; } }

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			for (int i = 0; i < triggers.Count; i++)
				if (triggers[i].eventID == id && triggers[i].callback != null)
					triggers[i].callback.Invoke(eventData);
		}

		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}
}
