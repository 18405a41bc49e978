// Stand-in for the Unity engine (UnityEngine): the player loop, driven by Host (not a Unity member:
// the example program and the tests use it), plus Time, Screen and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> handles = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int building, tick;
		static double fixedAcc;
		internal static string pendingLoad;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabs[path] = build;
			handles.Remove(path);
		}

		// What Resources.Load<GameObject>(path) returns: an empty object outside the scene holding the builder.
		internal static GameObject Prefab(string path)
		{
			if (!prefabs.TryGetValue(path, out var b)) return null;
			if (!handles.TryGetValue(path, out var h))
				handles[path] = h = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false) { builder = b };
			return h;
		}

		public static string sceneName { get; private set; }

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene " + name);
			foreach (var g in objects.ToArray())
				if (!g.destroyed && g.transform.p is null && !g.keep) Kill(g);
			Purge();
			sceneName = name;
			Build(build);
		}

		public static void Frame()
		{
			tick++;
			Input.Next();
			// Each frame counts as exactly 1/60 s times timeScale; Unity measures the real time
			// between frames.
			float dt = Time.dt = 1f / 60 * Time.timeScale;
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var b in Behaviours())
					if (b.live && !b.started) { b.started = any = true; Call(b, "Start"); }
				if (!any) break;
			}
			for (fixedAcc += dt; fixedAcc >= Time.fixedDeltaTime - 1e-6; fixedAcc -= Time.fixedDeltaTime)
			{
				float step = Time.dt = Time.fixedDeltaTime;
				Each("FixedUpdate");
				foreach (var g in objects.ToArray())
				{
					var rb = g.GetComponent<Rigidbody2D>();
					if (rb == null || !g.activeInHierarchy) continue;
					Vector2 v = rb.velocity;
					if (v.x != 0 || v.y != 0) g.transform.position += (Vector3)(v * step);
					if (rb.angularVelocity != 0) g.transform.Rotate(0, 0, rb.angularVelocity * step);
				}
				Time.dt = dt;
			}
			Each("Update");
			Resume(false);
			Each("LateUpdate");
			Resume(true);
			if (pendingLoad != null)
			{
				string s = pendingLoad;
				pendingLoad = null;
				LoadScene(s);
			}
			Purge();
			Time.t += dt;
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		// Drops every object (no callbacks) and the engine's state; registrations stay.
		public static void Reset()
		{
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.comps) c.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			pending.Clear();
			building = tick = 0;
			fixedAcc = 0;
			pendingLoad = sceneName = null;
			Input.Reset();
			Time.t = 0;
			Time.dt = 1f / 60;
			Time.timeScale = 1;
			Random.InitState(Random.Seed);
			SetScreen(1080, 1920);
			PlayerPrefs.Drop();
			Resources.cache.Clear();
			RenderTexture.active = null;
			AudioListener.volume = 1;
			AudioListener.pause = false;
			AndroidJavaObject.startedActivities.Clear();
			Analytics.Analytics.events.Clear();
			Social.Reset();
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetMouse(float x, float y) => Input.mouse = new Vector3(x, y, 0);
		public static void PressMouse() => Input.queue.Add(-1);
		public static void ReleaseMouse() => Input.queue.Add(-2);
		public static void PressKey(KeyCode key) => Input.queue.Add((int)key);
		public static List<GameObject> Objects() => objects.FindAll(g => !g.destroyed);
		public static GameObject Find(string name) => objects.Find(g => !g.destroyed && g.name == name);

		// --- lifecycle ---

		static List<MonoBehaviour> Behaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (var g in objects)
				if (!g.destroyed)
					foreach (var c in g.comps) if (c is MonoBehaviour b) l.Add(b);
			return l;
		}

		static void Each(string method)
		{
			foreach (var b in Behaviours()) if (b.live && b.started) Call(b, method);
		}

		// Builds a scene or prefab with Awake/OnEnable deferred until the outermost build returns.
		internal static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building > 0) return;
			var l = pending.ToArray();
			pending.Clear();
			foreach (var b in l) b.pending = false;
			foreach (var b in l) Refresh(b);
		}

		internal static void Added(Component c)
		{
			if (building > 0 && c is MonoBehaviour b)
			{
				b.pending = true;
				pending.Add(b);
			}
			else Refresh(c);
		}

		internal static void Refresh(GameObject g)
		{
			foreach (var c in g.comps.ToArray()) Refresh(c);
			foreach (var t in g.transform.kids.ToArray()) Refresh(t.go);
		}

		// Brings a script in line with its object's state: Awake once when first active, OnEnable or
		// OnDisable on change; deactivation stops its coroutines.
		internal static void Refresh(Component c)
		{
			if (!(c is MonoBehaviour b) || b.pending || b.destroyed) return;
			bool act = b.go.activeInHierarchy;
			if (act && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
				act = !b.destroyed && b.go.activeInHierarchy;
			}
			bool live = act && b.on;
			if (live == b.live) return;
			b.live = live;
			if (!act) Stop(b, null);
			Call(b, live ? "OnEnable" : "OnDisable");
		}

		/// <summary>
		/// OnDisable and OnDestroy run, and the object counts as destroyed, at once; Unity delays
		/// actual destruction until after the current Update loop.
		/// </summary>
		internal static void Destroy(Object o)
		{
			if (o is GameObject g) Kill(g);
			else if (o is Component c)
			{
				// Destroying a Transform is silently ignored here; Unity also refuses but logs an
				// error.
				if (c is Transform) return;
				KillComp(c);
				c.go.comps.Remove(c);
			}
			else if (!(o is null)) o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			if (g.destroyed) return;
			foreach (var c in g.comps.ToArray()) KillComp(c);
			foreach (var t in g.transform.kids.ToArray()) Kill(t.go);
			g.destroyed = true;
			g.transform.p?.kids.Remove(g.transform);
		}

		static void KillComp(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				Stop(b, null);
				if (b.live)
				{
					b.live = false;
					Call(b, "OnDisable");
				}
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		static void Purge()
		{
			objects.RemoveAll(g => g.destroyed);
			routines.RemoveAll(c => c.done);
		}

		internal static Object FindOfType(Type type)
		{
			foreach (var g in objects)
				if (g.activeInHierarchy && g.GetComponent(type) is Component c) return c;
			return null;
		}

		// --- reflection: lifecycle calls and messages ---

		// The method of that name (public or private, up the class chain) taking at most one
		// parameter, preferring `args` parameters.
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var found)) return found;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == args)) found = m;
			return methods[(type, name, args)] = found;
		}

		static void Call(MonoBehaviour b, string name)
		{
			var m = Method(b.GetType(), name, 0);
			if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null, true);
		}

		// As Unity: an exception in a script is logged and the loop goes on; an IEnumerator result
		// starts as a coroutine.
		internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args, bool start)
		{
			try
			{
				object r = m.Invoke(b, args);
				if (start && r is IEnumerator e) { b.StartCoroutine(e); return null; }
				return r;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		internal static object Conv(object v, Type t)
		{
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(v) || t.IsEnum || !(v is IConvertible) || !typeof(IConvertible).IsAssignableFrom(t)) return v;
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		// --- coroutines ---

		internal static Coroutine StartCo(MonoBehaviour b, IEnumerator e, string method)
		{
			if (b.destroyed || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b, root = e, method = method };
			c.stack.Push(e);
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour b, Predicate<Coroutine> which)
		{
			foreach (var c in routines)
				if (ReferenceEquals(c.owner, b) && (which == null || which(c))) c.done = true;
		}

		// Runs to the next yield; a yielded IEnumerator runs nested at once.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception x)
				{
					Debug.LogError(x);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					c.done = c.stack.Count == 0;
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.wait = top.Current;
				c.tick = tick;
				if (c.wait is WaitForSeconds w) c.until = Time.t + w.seconds;
				return;
			}
		}

		// After Update: null (and anything else), WaitForSeconds and Coroutine waits, not those set
		// this frame. At the end of the frame: WaitForEndOfFrame.
		static void Resume(bool endOfFrame)
		{
			foreach (var c in routines.ToArray())
			{
				if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (!endOfFrame && (c.tick == tick || (c.wait is WaitForSeconds && Time.t + 1e-6 < c.until) || (c.wait is Coroutine w && !w.done))) continue;
				Step(c);
			}
		}
	}

	public static class Time
	{
		internal static double t;
		internal static float dt = 1f / 60;
		public static float time => (float)t;
		public static float deltaTime => dt;
		/// <summary>
		/// This simply equals deltaTime, while Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => dt;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		/// <summary>
		/// The screen size stays at 1080 by 1920 unless the host sets it; Unity reports the real
		/// display.
		/// </summary>
		public static int height { get; internal set; } = 1920;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// This holds only a few of Unity's keys, with the same numeric values as Unity's.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	}

	// Mouse button 0 and keys, fed by the host; no touches.
	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly List<int> queue = new List<int>(); // -1 press, -2 release, else a KeyCode
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool down, up;

		public static Vector3 mousePosition => mouse;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static Touch[] touches => new Touch[0];
		public static Touch GetTouch(int index) => touches[index];

		// Applies queued input for the new frame; a press and a release of the mouse fall in separate frames.
		internal static void Next()
		{
			down = up = false;
			keys.Clear();
			bool wait = false;
			foreach (int e in queue.ToArray())
			{
				if (e >= 0) keys.Add((KeyCode)e);
				else if (wait |= e == -1 ? up : down) continue;
				else if (e == -1) down = true;
				else up = true;
				queue.Remove(e);
			}
		}

		internal static void Reset()
		{
			queue.Clear();
			keys.Clear();
			down = up = false;
			mouse = Vector3.zero;
		}
	}
}
