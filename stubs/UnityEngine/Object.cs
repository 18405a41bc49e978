// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines, SendMessage and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		static bool Dead(Object o) => o is null || o.destroyed;
		// Unity's fake null: a destroyed object is false and equals null.
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		/// <summary>
		/// Compares references only, so a destroyed object does not Equals null here; Unity's
		/// Equals treats it like ==, where a destroyed object equals null.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// A prefab (or a copy of one) is built afresh by its registered builder; a Texture2D is copied.
		public static T Instantiate<T>(T original) where T : Object
		{
			if (original is Texture2D tex) return (T)(Object)tex.Copy();
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src?.builder == null) throw new NotSupportedException("Instantiate: only registered prefabs and textures can be copied");
			GameObject made = null;
			Host.Build(() => { made = src.builder(); made.builder = src.builder; made.name += "(Clone)"; });
			return original is GameObject ? (T)(Object)made : (T)(Object)made.GetComponent(original.GetType());
		}

		public static void Destroy(Object obj) => Host.Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.keep = true;
		}

		public static Object FindObjectOfType(Type type) => Host.FindOfType(type);
		public static T FindObjectOfType<T>() where T : Object => (T)Host.FindOfType(typeof(T));
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, keep;
		internal Func<GameObject> builder;

		public Transform transform { get; }
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			// Every object gets a RectTransform here; Unity gives a new GameObject a plain
			// Transform.
			transform = new RectTransform { go = this };
			comps.Add(transform);
			if (live) Host.objects.Add(this);
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => self && !destroyed && (transform.p is null || transform.p.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			// DisallowMultipleComponent is never checked, so a second copy of such a script is
			// added where Unity would refuse it.
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			comps.Add(c);
			Host.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in comps) if (c is T t) l.Add(t);
			return l.ToArray();
		}

		// Depth first, active objects only, as Unity.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			T found = GetComponent<T>();
			foreach (var k in transform.kids)
			{
				if (found != null) break;
				found = k.go.GetComponentInChildren<T>();
			}
			return found;
		}

		public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
		public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);

		// Every script on an active object, public or private method; a value is dropped when the method takes none.
		void Send(string method, object value, bool hasValue, SendMessageOptions options)
		{
			bool got = false;
			if (activeInHierarchy)
				foreach (var c in comps.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.destroyed) continue;
					var m = Host.Method(b.GetType(), method, hasValue ? 1 : 0);
					if (m == null) continue;
					got = true;
					var ps = m.GetParameters();
					Host.Invoke(b, m, ps.Length == 0 ? null : new[] { Host.Conv(value, ps[0].ParameterType) }, true);
				}
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogWarning("SendMessage " + method + " has no receiver!");
		}

		/// <summary>
		/// A name containing '/' is matched as a whole here; Unity's Find reads it as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Host.objects.Find(g => !g.destroyed && g.activeInHierarchy && g.name == name);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public override string name { get => go.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; Host.Refresh(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; live: OnEnable ran (active and enabled); pending: built, lifecycle deferred.
		internal bool awoken, live, started, pending;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCo(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.Method(GetType(), methodName, value == null ? 0 : 1);
			var ps = m.GetParameters();
			var e = (IEnumerator)m.Invoke(this, ps.Length == 0 ? null : new[] { Host.Conv(value, ps[0].ParameterType) });
			return Host.StartCo(this, e, methodName);
		}
		public void StopCoroutine(string methodName) => Host.Stop(this, c => c.method == methodName);
		public void StopCoroutine(IEnumerator routine) => Host.Stop(this, c => c.root == routine);
		public void StopCoroutine(Coroutine routine) => Host.Stop(this, c => c == routine);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double until;
		internal int tick;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;
		public SpaceAttribute() : this(8f) { }
		public SpaceAttribute(float height) { this.height = height; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class DisallowMultipleComponent : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Takes one type only; Unity's attribute also has constructors for two and three required
		/// types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
