// Stand-in for the Unity player's engine loop (Unity is not rebuilt): the host-only API that runs frames with a fixed
// time step, plus the work behind Object/GameObject/MonoBehaviour (messages, activation, Instantiate, Destroy, the scene
// references a missing scene would set). Nothing here knows the game.
#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] are read as Unity reads them
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>
		/// Each frame adds exactly this value to Time.deltaTime and Time.time, unlike Unity, which
		/// measures each frame's real duration; with the default 1/30, thirty frames make one
		/// second of game time.
		/// </summary>
		public static float FrameStep = 1f / 30f;
		public static readonly List<string> Logs = new List<string>();
		public static List<string> GUILabels => GUIHost.Labels;
		public static void PressKey(KeyCode key) => Input.queued.Add(key);
		public static void ClickGUI(string caption) => GUIHost.Click(caption);
		public static void ClickGUI(string caption, int occurrence) => GUIHost.Click(caption, occurrence);
		public static void TypeGUI(int fieldIndex, string text) => GUIHost.Type(fieldIndex, text);

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> assets = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
		static readonly Assembly engine = typeof(Object).Assembly;
		static bool initialized, hooked;

		// Destroys every object and empties every engine state, as a fresh start of the player.
		public static void Reset()
		{
			for (int round = 0; round < 5 && gameObjects.Count > 0; round++)
				foreach (Transform t in Roots()) DestroyNow(t.gameObject);
			foreach (GameObject g in gameObjects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
			gameObjects.Clear(); behaviours.Clear();
			foreach (Object a in assets.ToArray()) DestroyNow(a);
			assets.Clear(); coroutines.Clear(); pendingDestroys.Clear();
			Resources.cache.Clear(); AudioSource.playing.Clear();
			PlayerPrefs.DeleteAll(); Time.Reset(); Input.Reset(); GUIHost.Reset(); SceneManager.Reset();
			Random.InitState(0); Application.Reset(); Screen.Reset(); iOS.NotificationServices.Reset();
			FrameStep = 1f / 30f;
			Logs.Clear();
			initialized = false;
		}

		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

		public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames && !done(); i++) Frame();
			return done();
		}

		// A frame also lasts a millisecond of wall time, as a player's frame lasts some: game code that times
		// itself with a Stopwatch (the scene switch's tile animation) then needs a bounded number of frames.
		static void Frame()
		{
			System.Threading.Thread.Sleep(1);
			EnsureInitialized();
			Time.Advance(FrameStep);
			Input.BeginFrame();
			if (SceneManager.pendingScene != null) LoadPendingScene();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.enableCalled && !mb.started) { mb.started = true; Call(mb, "Start"); }
			// No FixedUpdate message is ever sent and there is no physics step, unlike Unity,
			// which calls FixedUpdate before Update at its fixed rate.
			ForEachLive("Update");
			foreach (Coroutine c in coroutines.ToArray()) if (c.Ready() && c.owner) c.Step();
			AudioSource.AdvanceAll(Time.deltaTime);
			ForEachLive("LateUpdate");
			GUIHost.BeginPass();
			ForEachLive("OnGUI");
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.waitFor is WaitForEndOfFrame && c.owner) c.Step();
			foreach (var d in pendingDestroys.ToArray())
				if (d.due <= Time.time + 1e-5f) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
		}

		static void ForEachLive(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.started && mb.enableCalled) Call(mb, message);
		}

		static void LoadPendingScene()
		{
			string name = SceneManager.pendingScene;
			SceneManager.pendingScene = null;
			foreach (Transform t in Roots()) if (!t.gameObject.keepOnLoad) DestroyNow(t.gameObject);
			SceneManager.activeScene = name;
			// The loaded scene is empty: only sceneLoaded is raised, whereas Unity first creates
			// and awakens the objects saved in the scene.
			SceneManager.RaiseLoaded(new Scene(name));
		}

		// Unity runs [RuntimeInitializeOnLoadMethod] methods once when the player starts (here: first use after Reset).
		static void EnsureInitialized()
		{
			if (initialized) return;
			initialized = true;
			if (!hooked) { hooked = true; AppDomain.CurrentDomain.AssemblyLoad += (s, e) => { if (initialized) RunInitializers(new[] { e.LoadedAssembly }); }; }
			RunInitializers(AppDomain.CurrentDomain.GetAssemblies());
		}

		static void RunInitializers(Assembly[] assemblies)
		{
			foreach (Assembly a in assemblies)
			{
				if (a == engine || a.IsDynamic || !a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name)) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) Invoke(m, null, null);
			}
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			if (methodCache.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
			return methodCache[(type, name, parameters)] = found;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static void Call(Object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null) return;
			// Any message that returns an IEnumerator, Update included, is started as a coroutine
			// here; Unity accepts this for Start but reports an error for Update.
			if (Invoke(m, target, null) is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed) mb.StartCoroutine(routine);
		}

		internal static bool SendTo(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = (value != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new[] { value != null && !p.IsInstanceOfType(value) && value is IConvertible ? Convert.ChangeType(value, p) : value };
			}
			Invoke(m, mb, args);
			return true;
		}

		// Brings a behaviour's Awake / OnEnable / OnDisable up to date with its object's active state and enabled flag.
		internal static void Refresh(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken && mb.owner.activeInHierarchy) { mb.awoken = true; Call(mb, "Awake"); if (mb.destroyed) return; }
			bool active = mb.owner.activeInHierarchy, on = active && mb.enabledValue && mb.awoken;
			if (on && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
			else if (!on && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
			if (!active) mb.StopAllCoroutines();
		}

		internal static void RefreshTree(GameObject g)
		{
			foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray()) Refresh(mb);
			foreach (Transform child in g.transform.children.ToArray()) RefreshTree(child.gameObject);
		}

		// ---- objects ----
		internal static void Register(GameObject g) { EnsureInitialized(); gameObjects.Add(g); }

		internal static List<Transform> Roots() => gameObjects.Where(g => g.transform.parentTransform == null).Select(g => g.transform).ToList();

		internal static void AttachComponent(GameObject g, Component c)
		{
			c.owner = g;
			g.components.Add(c);
			if (c is MonoBehaviour mb) behaviours.Add(mb);
		}

		internal static Component AddComponent(GameObject g, Type type, bool fill)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent asking for invalid type " + type);
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) && !(g.transform is RectTransform) ? MakeRectTransform(g) : type.IsInstanceOfType(g.transform) ? g.transform : null;
			var c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(g, c);
			if (fill && type.Assembly != engine) FillReferences(c, g, 0);
			if (c is MonoBehaviour mb) Refresh(mb);
			return c;
		}

		static RectTransform MakeRectTransform(GameObject g)
		{
			Transform old = g.transform;
			var rt = new RectTransform { owner = g, parentTransform = old.parentTransform, children = old.children };
			rt.localPosition = old.localPosition; rt.localScale = old.localScale; rt.localEulerAngles = old.localEulerAngles;
			g.components[0] = rt;
			if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
			foreach (Transform child in rt.children) child.parentTransform = rt;
			old.destroyed = true;
			return rt;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject)) return gameObjects.Where(g => g.activeInHierarchy).ToList();
			if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
				return gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToList();
			return assets.Where(type.IsInstanceOfType).ToList();
		}

		internal static void RegisterAsset(Object asset) { EnsureInitialized(); assets.Add(asset); }

		internal static ScriptableObject CreateAsset(Type type, Action<ScriptableObject> fill)
		{
			EnsureInitialized();
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			fill?.Invoke(so);
			FillReferences(so, null, 0);
			assets.Add(so);
			Call(so, "Awake");
			Call(so, "OnEnable");
			return so;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj != null) pendingDestroys.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject g)
			{
				var tree = new List<GameObject>();
				void Collect(GameObject x) { tree.Add(x); foreach (Transform c in x.transform.children) Collect(c.gameObject); }
				Collect(g);
				var mbs = tree.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour mb in mbs) if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
				foreach (MonoBehaviour mb in mbs) { mb.StopAllCoroutines(); if (mb.awoken) Call(mb, "OnDestroy"); }
				g.transform.parentTransform?.children.Remove(g.transform);
				foreach (GameObject x in tree) { x.destroyed = true; x.components.ForEach(c => c.destroyed = true); gameObjects.Remove(x); }
				behaviours.RemoveAll(b => b.destroyed);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
					mb.StopAllCoroutines();
					if (mb.awoken) Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.owner.components.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
				obj.destroyed = true;
				assets.Remove(obj);
			}
		}

		// ---- serialization rules (Unity's: public or [SerializeField], not [NonSerialized], not static/readonly) ----
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != engine; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType);

		static bool IsPlainSerializable(Type t) =>
			t.IsClass && !t.IsAbstract && !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& t != typeof(string) && !t.IsArray && !(t.Namespace ?? "").StartsWith("System");

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Assembly == engine || ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"));
			return IsPlainSerializable(t);
		}

		static object NewPlain(Type t) =>
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		// What a scene would hold: blank engine objects for null engine-type fields, new T() for null [Serializable] classes.
		static void FillReferences(object target, GameObject host, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type ft = f.FieldType;
				object value = f.GetValue(target);
				// Setting null GameObject and engine component fields to placeholder children goes
				// beyond Unity, whose AddComponent leaves such references null; here they come out
				// set.
				if (value == null && host != null && ft == typeof(GameObject)) f.SetValue(target, Placeholder(host, f.Name));
				else if (value == null && host != null && typeof(Component).IsAssignableFrom(ft) && ft.Assembly == engine && (ft.Namespace ?? "").StartsWith("UnityEngine")
					&& !ft.IsAbstract && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
				{
					GameObject p = Placeholder(host, f.Name);
					f.SetValue(target, typeof(Transform).IsAssignableFrom(ft) ? p.transform : AddComponent(p, ft, true));
				}
				else if (IsPlainSerializable(ft) && depth < 7)
				{
					if (value == null) f.SetValue(target, value = NewPlain(ft));
					FillReferences(value, host, depth + 1);
				}
			}
		}

		static GameObject Placeholder(GameObject host, string name)
		{
			var p = new GameObject(name);
			MakeRectTransform(p);
			p.transform.SetParent(host.transform, false);
			return p;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			EnsureInitialized();
			if (original is GameObject || original is Component)
			{
				GameObject src = original as GameObject ?? ((Component)original).gameObject;
				var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				var pairs = new List<(Component from, Component to)>();
				GameObject Shell(GameObject s)
				{
					var d = new GameObject(s.name, false) { activeSelfValue = s.activeSelfValue };
					map[s] = d;
					foreach (Component c in s.components)
					{
						var copy = (Component)Activator.CreateInstance(c.GetType(), true);
						AttachComponent(d, copy);
						map[c] = copy;
						pairs.Add((c, copy));
					}
					foreach (Transform child in s.transform.children) Shell(child.gameObject);
					return d;
				}
				GameObject root = Shell(src);
				root.name = src.name + "(Clone)";
				foreach (var p in pairs) CopyFields(p.from, p.to, map);
				root.transform.parentTransform = null;
				RefreshTree(root);
				return original is GameObject ? root : map[original];
			}
			Object asset = original.ShallowCopy();
			if (original is ScriptableObject)
			{
				asset = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, asset, new Dictionary<Object, Object>());
			}
			asset.name = original.name + "(Clone)";
			assets.Add(asset);
			if (asset is ScriptableObject) { Call(asset, "Awake"); Call(asset, "OnEnable"); }
			return asset;
		}

		// Engine components copy all their state; game classes copy their serialized fields, as Unity's serializer does.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly == engine || IsSerialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			if (value is UnityEventBase e)
			{
				var copy = (UnityEventBase)Activator.CreateInstance(t, true);
				foreach (Delegate d in e.persistent)
					copy.persistent.Add(d.Target is Object target && map.TryGetValue(target, out Object mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
				return copy;
			}
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth));
				return list;
			}
			if (IsPlainSerializable(t) && depth < 10)
			{
				object copy = NewPlain(t);
				foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
