// Stand-in for Unity's UnityEngine.Object, GameObject, Component and Behaviour (Unity is not rebuilt): names,
// Unity's null for destroyed objects, Instantiate/Destroy/Find, active state and components. The work is in EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value ?? ""; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

		internal Object ShallowCopy() { var c = (Object)MemberwiseClone(); c.id = ++nextId; c.destroyed = false; return c; }
		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original);

		public static void Destroy(Object obj, float t = 0f) => EngineHost.Destroy(obj, t);
		/// <summary>
		/// allowDestroyingAssets is ignored. Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => EngineHost.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindObjects(typeof(T)).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type type) => EngineHost.FindObjects(type).FirstOrDefault();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, keepOnLoad;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			EngineHost.Register(this);
			if (withTransform) EngineHost.AttachComponent(this, new Transform());
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			EngineHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)EngineHost.AddComponent(this, typeof(T), true);

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

		public void SendMessage(string methodName, object value)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
				received |= EngineHost.SendTo(mb, methodName, value);
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get => enabledValue;
			set { if (enabledValue == value) return; enabledValue = value; if (this is MonoBehaviour mb) EngineHost.Refresh(mb); }
		}
		public bool isActiveAndEnabled => enabledValue && owner != null && owner.activeInHierarchy;
	}
}
