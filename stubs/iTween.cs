// Stand-in for the iTween tweening plug-in: Hash, MoveTo/MoveFrom, ScaleTo/ScaleFrom, ValueTo and Stop.
// Each tween is an iTween component on its object that moves, scales or counts frame by frame and
// at the end calls back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	char kind; // m: move, s: scale, v: value
	Hashtable args;
	bool local, started;
	float time, delay, elapsed;
	Vector3 from, to;

	// Keys are case-insensitive (easeType and easetype both occur).
	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, 'm', false);
	public static void MoveFrom(GameObject target, Hashtable args) => Launch(target, args, 'm', true);
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, 's', false);
	public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("x", scale.x, "y", scale.y, "z", scale.z, "time", time));
	public static void ScaleFrom(GameObject target, Hashtable args) => Launch(target, args, 's', true);
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) => ScaleFrom(target, Hash("x", scale.x, "y", scale.y, "z", scale.z, "time", time));
	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, 'v', false);

	// Removes every tween on the object without calling back.
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
	}

	static void Launch(GameObject target, Hashtable args, char kind, bool jump)
	{
		// A new tween replaces a running one of the same kind, as in iTween.
		foreach (iTween o in target.GetComponents<iTween>()) if (o.kind == kind) Destroy(o);
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.local = args["islocal"] is bool b && b;
		t.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		t.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		if (jump)
		{
			// "From": jump to the given values now and tween back to the current ones.
			t.started = true;
			t.to = t.Get();
			t.from = t.Goal(t.to);
			t.Set(t.from);
		}
	}

	Vector3 Goal(Vector3 v)
	{
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	Vector3 Get() => kind == 's' ? transform.localScale : local ? transform.localPosition : transform.position;

	void Set(Vector3 v)
	{
		if (kind == 's') transform.localScale = v;
		else if (local) transform.localPosition = v;
		else transform.position = v;
	}

	void Update()
	{
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return;
		}
		if (!started)
		{
			started = true;
			if (kind != 'v') to = Goal(from = Get());
			else
			{
				from.x = Convert.ToSingle(args["from"]);
				to.x = Convert.ToSingle(args["to"]);
			}
		}
		elapsed += Time.deltaTime;
		bool done = elapsed >= time;
		Vector3 v = done ? to : from + (to - from) * Ease(args["easetype"] as string, elapsed / time);
		if (kind != 'v') Set(v);
		else if (args["onupdate"] is string update) Send("onupdatetarget", update, v.x);
		if (!done) return;
		Destroy(this);
		if (args["oncomplete"] is string complete) Send("oncompletetarget", complete, args["oncompleteparams"]);
	}

	void Send(string targetKey, string method, object value) =>
		((args[targetKey] as GameObject) ?? gameObject).SendMessage(method, value, SendMessageOptions.DontRequireReceiver);

	// The curves the game names; iTween's default is easeOutExpo.
	static float Ease(string name, float t)
	{
		switch (name?.ToLowerInvariant())
		{
			case "linear": return t;
			case "easeinquad": return t * t;
			case "easeoutcubic": return 1f - MathF.Pow(1f - t, 3f);
			case "easeoutquart": return 1f - MathF.Pow(1f - t, 4f);
			case "easeinoutback":
				const float s = 1.70158f * 1.525f;
				t *= 2f;
				if (t < 1f) return 0.5f * t * t * ((s + 1f) * t - s);
				t -= 2f;
				return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
			case "bounce":
			case "easeoutbounce":
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
				if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
				return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
			default: return 1f - MathF.Pow(2f, -10f * t);
		}
	}
}
