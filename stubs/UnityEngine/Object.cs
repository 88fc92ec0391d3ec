// Stand-in for Unity's UnityEngine.Object, GameObject, Component and Behaviour (Unity is not rebuilt): names,
// Unity's null for destroyed objects, Instantiate/Destroy/Find, active state and components. The work is in EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value ?? ""; }
		public int GetInstanceID() => id;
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

		public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Clone(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)EngineHost.Clone(original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
		{
			T copy = Instantiate(original, parent, false);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}

		public static void Destroy(Object obj, float t = 0f) => EngineHost.Destroy(obj, t);
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => EngineHost.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type type) => EngineHost.FindObjects(type).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type) => EngineHost.FindObjects(type).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, keepOnLoad;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) { foreach (Type t in components) AddComponent(t); }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			EngineHost.Register(this);
			if (withTransform) EngineHost.AttachComponent(this, new Transform());
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);
		public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			EngineHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType, true);

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (Transform t = transform; t != null; t = t.parentTransform)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.components.OfType<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
				received |= EngineHost.SendTo(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public string tag { get => owner.tag; set => owner.tag = value; }
		public bool CompareTag(string t) => owner.tag == t;

		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public Component[] GetComponents(Type type) => owner.GetComponents(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName) => owner.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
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
