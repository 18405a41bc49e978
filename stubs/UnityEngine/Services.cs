// Stand-in for the Unity engine (UnityEngine): Application, Resources, PlayerPrefs, Debug,
// Caching, the Android bridge (AndroidJavaObject), Analytics and Social; they print what they are given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsEditor, IPhonePlayer, Android }

	/// <summary>
	/// Holds only a few of Unity's languages, and their numbers differ: English is 0 here but not
	/// in Unity.
	/// </summary>
	public enum SystemLanguage { English, French, German, Spanish, Turkish, Unknown }

	public static class Application
	{
		public static string dataPath { get; set; } = Directory.GetCurrentDirectory();
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// Always Android here, whatever the program runs on; Unity reports the platform it
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		// The scene loads at the end of the current frame.
		public static void LoadLevel(string name) => Host.pendingLoad = name;
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
		/// <summary>
		/// Only prints, and the process keeps running; Unity's Quit ends the player.
		/// </summary>
		public static void Quit() => Console.WriteLine("Quit");
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
		public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
	}

	// Rooted at Application.dataPath + "/Resources"; prefabs are the host's registered builders.
	public static class Resources
	{
		internal static readonly Dictionary<string, object> cache = new Dictionary<string, object>();
		static string File(string path, string ext) => Path.Combine(Application.dataPath, "Resources", path + ext);

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type.IsAssignableFrom(typeof(GameObject)) && Host.Prefab(path) is GameObject prefab) return prefab;
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (var ext in new[] { ".xml", ".txt", ".json", ".bytes" })
					if (System.IO.File.Exists(File(path, ext)))
						return new TextAsset(System.IO.File.ReadAllBytes(File(path, ext))) { name = Path.GetFileName(path) };
			string png = File(path, ".png");
			if (!System.IO.File.Exists(png)) return null;
			if (type.IsAssignableFrom(typeof(Texture2D))) return Tex(png, path);
			if (type != typeof(Sprite)) return null;
			if (!(cache.TryGetValue(png + "#sprite", out var s) && (Sprite)s))
			{
				var t = Tex(png, path);
				var sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
				sprite.name = t.name;
				cache[png + "#sprite"] = s = sprite;
			}
			return (Sprite)s;
		}

		static Texture2D Tex(string png, string path)
		{
			if (cache.TryGetValue(png, out var o) && (Texture2D)o) return (Texture2D)o;
			var t = new Texture2D(2, 2) { name = Path.GetFileName(path) };
			t.LoadImage(System.IO.File.ReadAllBytes(png));
			cache[png] = t;
			return t;
		}

		// Sprites only: one .png sheet cut into squares of its height, left to right, each with its
		// own texture, named <file>_<index>.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string png = File(path, ".png");
			if (typeof(T) != typeof(Sprite) || !System.IO.File.Exists(png)) return new T[0];
			if (!cache.TryGetValue(png + "#all", out var o))
			{
				var sheet = new Texture2D(2, 2);
				sheet.LoadImage(System.IO.File.ReadAllBytes(png));
				int h = sheet.height, n = h > 0 ? sheet.width / h : 0;
				var all = new Sprite[n];
				for (int i = 0; i < n; i++)
				{
					string name = Path.GetFileName(path) + "_" + i;
					var t = new Texture2D(h, h) { name = name };
					t.SetPixels(sheet.GetPixels(i * h, 0, h, h));
					all[i] = Sprite.Create(t, new Rect(0, 0, h, h), new Vector2(0.5f, 0.5f));
					all[i].name = name;
				}
				cache[png + "#all"] = o = all;
			}
			return (T[])((Sprite[])o).Clone();
		}
	}

	// Kept in persistentDataPath/playerprefs.txt (key, type, value a line, escaped), read on first use
	// and again when persistentDataPath changes, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs; // value prefixed by its type: s, i or f
		static string from;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		static Dictionary<string, string> D
		{
			get
			{
				if (prefs != null && from == Application.persistentDataPath) return prefs;
				from = Application.persistentDataPath;
				prefs = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var f = line.Split('\t');
						if (f.Length == 3) prefs[Un(f[0])] = f[1] + Un(f[2]);
					}
				return prefs;
			}
		}

		internal static void Drop() => prefs = null;
		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Un(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static void Set(string key, char type, string value)
		{
			D[key] = type + value;
			Save();
		}
		static string Get(string key, char type) => D.TryGetValue(key, out var v) && v[0] == type ? v.Substring(1) : null;

		public static void SetString(string key, string value) => Set(key, 's', value);
		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static bool HasKey(string key) => D.ContainsKey(key);

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, D.Select(kv => Esc(kv.Key) + "\t" + kv.Value[0] + "\t" + Esc(kv.Value.Substring(1))));
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
		/// <summary>
		/// The context object is dropped; Unity uses it to point at the object in the console.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		/// <summary>
		/// Warnings and errors print just like Log, with no level marked; Unity's console tags them
		/// as warnings and errors.
		/// </summary>
		public static void LogWarning(object message) => Log(message);
		public static void LogError(object message) => Log(message);
	}

	public static class Caching
	{
		/// <summary>
		/// Clears nothing and always returns true here; Unity's CleanCache deletes cached downloads
		/// and can return false.
		/// </summary>
		public static bool CleanCache() => true;
	}

	// Stands for the phone's Java side: records the calls made on it. Intents keep their action, type
	// and extras; startActivity prints the (chooser's) intent and keeps the line in startedActivities.
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<string> startedActivities = new List<string>();
		public readonly string className;
		public readonly List<string> calls = new List<string>();
		string text, title, action, type;
		AndroidJavaObject intent;
		readonly List<string> extras = new List<string>();

		/// <summary>
		/// The constructor arguments are dropped; only the class name is kept.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) => Do(methodName, args);
		public T Call<T>(string methodName, params object[] args) => As<T>(Do(methodName, args));
		public void CallStatic(string methodName, params object[] args) => Do(methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) => As<T>(Do(methodName, args));

		public T GetStatic<T>(string fieldName) => As<T>(
			fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity")
			: fieldName.StartsWith("ACTION_") ? "android.intent.action." + fieldName.Substring(7)
			: fieldName.StartsWith("EXTRA_") ? "android.intent.extra." + fieldName.Substring(6)
			: (object)null);

		public void Dispose() { }
		public override string ToString() => text ?? className;
		static T As<T>(object o) => o is T t ? t : default;

		object Do(string method, object[] args)
		{
			calls.Add(method + "(" + string.Join(", ", args) + ")");
			switch (method)
			{
				case "setAction": action = args[0] as string; return this;
				case "setType": type = args[0] as string; return this;
				case "putExtra": extras.Add(args[0] + "=" + args[1]); return this;
				case "toString": return ToString();
				case "parse": return new AndroidJavaObject("android.net.Uri") { text = args[0] as string };
				case "createChooser":
					return new AndroidJavaObject("android.content.Intent")
					{ intent = args[0] as AndroidJavaObject, title = args[1] as string, action = "android.intent.action.CHOOSER" };
				case "startActivity":
					var c = (AndroidJavaObject)args[0];
					var i = c.intent ?? c;
					string line = "startActivity: " + (c.intent != null ? "chooser \"" + c.title + "\" " : "")
						+ "action=" + i.action + " type=" + i.type + " extras={" + string.Join(", ", i.extras) + "}";
					Console.WriteLine(line);
					startedActivities.Add(line);
					return null;
			}
			// Any other method returns a new object of this class name rather than a real Java
			// result, so Call<string>("getPackageName") gives null and Call<int> gives 0.
			return new AndroidJavaObject(className);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// Unity's sign-in and leaderboard service.
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public string userName => authenticated ? "Player" : "";
			public string id => authenticated ? "0" : "";
			/// <summary>
			/// Always succeeds at once and calls back with true; Unity's sign-in goes through the
			/// platform's service and can fail.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				Console.WriteLine("Social: sign-in");
				authenticated = true;
				callback?.Invoke(true);
			}
		}

		static LocalUser user = new LocalUser();
		internal static void Reset() => user = new LocalUser();
		public static ILocalUser localUser => user;
		public static void ShowLeaderboardUI() => Console.WriteLine("Social: leaderboard shown");
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(System.Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			eventData = eventData ?? new Dictionary<string, object>();
			events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			Console.WriteLine("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)) + "}");
			// Always Ok here; Unity can return other results such as NotInitialized or
			// AnalyticsDisabled when the event is not sent.
			return AnalyticsResult.Ok;
		}
	}
}
