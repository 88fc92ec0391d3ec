// Stand-in for Unity's Transform and RectTransform (Unity is not rebuilt): the hierarchy (parent, children, sibling
// order), local/world position and scale (rotation kept as Euler angles, not applied to positions), RectTransform's size.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos, localScl = Vector3.one, localEuler;

		public Transform parent => parentTransform;
		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTransform) if (ReferenceEquals(t, p)) return true; return false; }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentTransform)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself"); return; }
			bool wasActive = owner.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale, we = eulerAngles;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays) { position = wp; localScale = Divide(ws, p == null ? Vector3.one : p.lossyScale); eulerAngles = we; }
			if (wasActive != owner.activeInHierarchy) EngineHost.RefreshTree(owner);
		}

		List<Transform> Siblings => parentTransform?.children;
		public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? EngineHost.Roots().IndexOf(this);
		/// <summary>
		/// On an object with no parent this returns without doing anything. Unity moves a root
		/// object to the top of its scene's root list.
		/// </summary>
		public void SetAsFirstSibling()
		{
			var s = Siblings;
			if (s == null) return;
			s.Remove(this);
			s.Insert(0, this);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);
		public Vector3 position
		{
			get => parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos);
			set => localPos = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale);
		}
		public Vector3 localEulerAngles { get => localEuler; set => localEuler = value; }
		public Vector3 eulerAngles
		{
			// World angles here are the parent's angles plus the local ones, and setting them
			// subtracts the parent's. Unity composes rotations as quaternions, so the two agree
			// only when all rotation is about one axis.
			get => parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler;
			set => localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles;
		}
		/// <summary>
		/// Here the axis times the angle is added to the stored Euler angles. Unity's Rotate turns
		/// the object about that axis in local space, using quaternions.
		/// </summary>
		public void Rotate(Vector3 axis, float angle) => localEuler += axis.normalized * angle;
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		// Anchors and pivot are Unity's defaults (all at the centre): the rect is sizeDelta around the pivot.
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
			for (int i = 0; i < 4; i++) corners[i] = position + Vector3.Scale(lossyScale, corners[i]);
		}
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
	}
}
