// Stand-in for Unity's UnityEngine.Events (Unity is not rebuilt): UnityAction delegates and UnityEvent listener lists,
// with the persistent (Inspector) calls that Instantiate carries to a copy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> listeners = new List<Delegate>();
		// The calls a scene or prefab sets in the Inspector (Unity's editor sets them; here the host does), called
		// first: Instantiate carries them to the copy, each pointed at the copy of its target.
		internal readonly List<Delegate> persistent = new List<Delegate>();
		protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
		protected Delegate[] Snapshot() => persistent.Concat(listeners).ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void AddPersistentListener(UnityAction call) => persistent.Add(call);
		public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}
}
