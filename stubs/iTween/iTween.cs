// Stand-in for iTween (outside tweening code, not rebuilt): a small working replacement. Each call adds an iTween component
// that the frame loop animates (Update, Time.deltaTime) and destroys when done. Keys: time (default 1), delay, easetype
// (default easeOutExpo), from/to (numbers, ValueTo), position / scale / amount or x/y/z, islocal (MoveTo/MoveFrom),
// onupdate(+target) gets the eased value, oncomplete(+target, +params); callbacks are sent by name with SendMessage
// to the tweened object unless a target is given. A new move/scale/rotate tween stops a running one of its kind on the object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuart, easeOutExpo, easeOutBounce, easeOutElastic, easeOutBack, linear }

	public bool isRunning;

	string kind;
	Hashtable args;
	float time, elapsed;
	EaseType ease;
	bool local;
	Vector3 from, to, rotated;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		var t = Launch(target, args, "value");
		t.from.x = F(args["from"], 0f);
		t.to.x = F(args["to"], 0f);
	}

	public static void MoveTo(GameObject target, Hashtable args) { Move(target, args, false); }
	public static void MoveFrom(GameObject target, Hashtable args) { Move(target, args, true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Scale(target, args, false); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Scale(target, args, true); }

	public static void RotateBy(GameObject target, Hashtable args)
	{
		var t = Launch(target, args, "rotate");
		t.to = Vec(args, "amount", Vector3.zero) * 360f;
	}

	public static void Stop(GameObject target)
	{
		foreach (var t in target.GetComponents<iTween>())
		{
			t.isRunning = false;
			Destroy(t);
		}
	}

	/// <summary>
	/// Only position, x/y/z and islocal are read here. Real iTween's movement keys such as path,
	/// looktarget and orienttopath are ignored.
	/// </summary>
	static void Move(GameObject target, Hashtable args, bool fromGiven)
	{
		var t = Launch(target, args, "move");
		t.local = args["islocal"] is bool b && b;
		Vector3 current = t.local ? target.transform.localPosition : target.transform.position;
		Vector3 given = Vec(args, "position", current);
		t.from = fromGiven ? given : current;
		t.to = fromGiven ? current : given;
		t.Apply(0f);
	}

	static void Scale(GameObject target, Hashtable args, bool fromGiven)
	{
		var t = Launch(target, args, "scale");
		Vector3 current = target.transform.localScale;
		Vector3 given = Vec(args, "scale", current);
		t.from = fromGiven ? given : current;
		t.to = fromGiven ? current : given;
		t.Apply(0f);
	}

	/// <summary>
	/// Every tween runs once, for time seconds scaled by Time.deltaTime. Keys that real iTween
	/// accepts, such as speed, looptype, onstart and ignoretimescale, are never read, so they have
	/// no effect here.
	/// </summary>
	static iTween Launch(GameObject target, Hashtable args, string kind)
	{
		if (kind != "value")
			foreach (var old in target.GetComponents<iTween>())
				if (old.kind == kind && old.isRunning)
				{
					old.isRunning = false;
					Destroy(old);
				}
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.time = F(args["time"], 1f);
		t.elapsed = -F(args["delay"], 0f);
		t.ease = args["easetype"] == null ? EaseType.easeOutExpo
			: args["easetype"] is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString(), true);
		t.isRunning = true;
		return t;
	}

	static float F(object v, float fallback) { return v == null ? fallback : Convert.ToSingle(v); }

	static Vector3 Vec(Hashtable args, string key, Vector3 current)
	{
		if (args[key] is Vector3 v)
			return v;
		return new Vector3(F(args["x"], current.x), F(args["y"], current.y), F(args["z"], current.z));
	}

	void Update()
	{
		if (!isRunning)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < 0f)
			return;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(Ease(ease, p));
		if (p >= 1f)
		{
			isRunning = false;
			Send("oncomplete", args["oncompleteparams"]);
			Destroy(this);
		}
	}

	void Apply(float v)
	{
		Vector3 value = from + (to - from) * v;
		if (kind == "value")
			Send("onupdate", value.x);
		else if (kind == "move" && local)
			transform.localPosition = value;
		else if (kind == "move")
			transform.position = value;
		else if (kind == "scale")
			transform.localScale = value;
		else
		{
			Vector3 d = value - rotated;
			rotated = value;
			if (d.x != 0f) transform.Rotate(Vector3.right, d.x);
			if (d.y != 0f) transform.Rotate(Vector3.up, d.y);
			if (d.z != 0f) transform.Rotate(Vector3.forward, d.z);
		}
	}

	void Send(string key, object value)
	{
		if (!(args[key] is string method))
			return;
		(args[key + "target"] as GameObject ?? gameObject).SendMessage(method, value);
	}

	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(1f - t, 4);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			case EaseType.easeOutBack: return 1f + 2.70158f * (float)Math.Pow(t - 1f, 3) + 1.70158f * (t - 1f) * (t - 1f);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}
}
