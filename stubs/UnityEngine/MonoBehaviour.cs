// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions (Unity is not rebuilt). Messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy) are found by reflection and called by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost.coroutines.ToArray()) if (c.owner == this && c.root == routine) c.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.coroutines.ToArray()) if ((object)c.owner == this) c.Stop();
		}
	}

	public class YieldInstruction { }

	// Runs a stack of enumerators: a yielded IEnumerator runs nested until it ends, then its caller goes on.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int waitFrame;
		internal float waitUntil;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

		internal void Stop() { done = true; stack.Clear(); EngineHost.coroutines.Remove(this); }

		internal void Step()
		{
			waitFor = null;
			try
			{
				while (!done)
				{
					if (stack.Count == 0)
					{
						Stop();
						foreach (Coroutine waiting in EngineHost.coroutines.ToArray()) if (waiting.waitFor == this) waiting.Step();
						return;
					}
					IEnumerator top = stack.Peek();
					if (!top.MoveNext()) { if (!done) stack.Pop(); continue; }
					object y = top.Current;
					if (y is IEnumerator nested) { stack.Push(nested); continue; }
					waitFor = y;
					waitFrame = Time.frameCount;
					if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Stop();
			}
		}

		// True when this coroutine may go on in the after-Update phase.
		internal bool Ready()
		{
			if (done || waitFor is WaitForEndOfFrame) return false;
			if (waitFor is Coroutine other) return other.done;
			if (Time.frameCount <= waitFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time >= waitUntil - 1e-5f;
			return true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A yield that keeps waiting (one frame at a time) while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	// Loads finish at once here; a coroutine yielding one goes on the next frame.
	public class ResourceRequest : YieldInstruction
	{
		internal Object loaded;
		public Object asset => loaded;
	}
}
