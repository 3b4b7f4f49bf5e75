// Stand-in for the Unity engine (UnityEngine): the player loop, messages, coroutines, scenes, time,
// input and PlayerPrefs. Host is not Unity's API but the host's side: the scene list and its
// builder, one frame, pointer and key input, and prefabs kept out of the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string[] scenes;
		static Action<string> build;
		static bool building;
		internal static int pending = -1;

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator it;
			public float until;
			public bool endOfFrame;
		}

		/// <summary>Host side: starts afresh with the data folder and the scenes, and loads scene 0.</summary>
		public static void Begin (string dataPath, string[] sceneNames, Action<string> builder) {
			foreach (GameObject o in objects.ToArray()) o.Kill();
			destroys.Clear();
			routines.Clear();
			Time.time = 0;
			Input.Reset();
			PlayerPrefs.prefs = null;
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = dataPath;
			scenes = sceneNames;
			build = builder;
			Load(0);
		}

		/// <summary>Host side: every object in the scene.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects; } }

		/// <summary>Host side: keeps a built object out of the scene, as a prefab for Instantiate.</summary>
		public static GameObject Prefab (GameObject o) {
			objects.Remove(o);
			return o;
		}

		/// <summary>Host side: the pointer (a touch and the mouse together) for the next frame.</summary>
		public static void Pointer (bool held, float x, float y) { Input.Pointer(held, x, y); }

		/// <summary>Host side: a key held for the next frame only ("escape", "r").</summary>
		public static void Key (string name) { Input.nextKeys.Add(name); }

		/// <summary>Host side: one frame of 1/60 s.</summary>
		public static void Frame () {
			Input.Next();
			Time.time += Time.deltaTime;
			Each("Start");
			Physics.Step();
			Each("Update");
			Step(false);
			Each("LateUpdate");
			Each("OnGUI");
			Step(true);
			Sweep();
			if (pending >= 0) Load(pending);
		}

		// Timed destroys that are due.
		static void Sweep () {
			foreach (var d in destroys.ToArray()) if (d.time <= Time.time) {
				destroys.Remove(d);
				if (!d.obj.destroyed) d.obj.Kill();
			}
		}

		static void Load (int index) {
			pending = -1;
			foreach (GameObject o in objects.ToArray()) if (!o.Root().kept) o.Kill();
			Application.loadedLevel = index;
			building = true;
			build(scenes[index]);
			building = false;
			Activate(null);
			Sweep();
			foreach (GameObject o in objects.ToArray()) if (o.activeInHierarchy) SendAll(o, "OnLevelWasLoaded", index);
		}

		internal static void LoadLevel (int index) {
			if (index < 0 || index >= scenes.Length) Debug.Log("Level couldn't be loaded: " + index);
			else pending = index;
		}
		internal static int SceneIndex (string name) { return Array.IndexOf(scenes, name); }

		/// <summary>Awake and OnEnable for what has just become active under o (everything when null).</summary>
		internal static void Activate (GameObject o) {
			if (building) return;
			foreach (GameObject g in objects.ToArray()) if (o == null || g.IsUnder(o)) {
				foreach (Component c in g.components.ToArray()) {
					if (!g.activeInHierarchy || c.destroyed) c.live = false;
					else if (!c.live) {
						if (!c.awoken) {
							c.awoken = true;
							Send(c, "Awake");
						}
						if (g.activeInHierarchy && !c.destroyed) {
							c.live = true;
							Send(c, "OnEnable");
						}
					}
				}
			}
		}

		// Start once for what is live and not started; every other message only after it.
		static void Each (string method) {
			foreach (GameObject o in objects.ToArray()) foreach (Component c in o.components.ToArray())
				if (c.live && !c.destroyed && c.started != (method == "Start")) {
					c.started = true;
					Send(c, method);
				}
		}

		internal static void SendAll (GameObject o, string method, params object[] args) {
			foreach (Component c in o.components.ToArray()) Send(c, method, args);
		}

		/// <summary>Calls the method by name, private or public, as Unity's messages do.</summary>
		static void Send (Component c, string method, params object[] args) {
			Type type = c.GetType();
			if (!methods.TryGetValue((type, method), out MethodInfo m))
				methods[(type, method)] = m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) Guard(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : args));
		}

		// A script's exception is logged and the frame goes on, as in Unity.
		static void Guard (Action action) {
			try {
				action();
			}
			catch (Exception e) {
				Debug.Log((e is TargetInvocationException ? e.InnerException : e).ToString());
			}
		}

		internal static void Run (MonoBehaviour owner, IEnumerator it) {
			Routine r = new Routine { owner = owner, it = it };
			routines.Add(r);
			Resume(r);
		}

		static void Resume (Routine r) {
			bool more = false;
			Guard(() => more = r.it.MoveNext());
			if (!more) {
				routines.Remove(r);
				return;
			}
			r.until = r.it.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
			r.endOfFrame = r.it.Current is WaitForEndOfFrame;
		}

		static void Step (bool endOfFrame) {
			foreach (Routine r in routines.ToArray()) {
				if (r.owner.destroyed || !r.owner.live) routines.Remove(r);
				else if (r.endOfFrame == endOfFrame && Time.time >= r.until - 0.0001f) Resume(r);
			}
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame {}

	public static class Time {
		internal static float time;
		public static float deltaTime { get { return 1f / 60; } }
	}

	public static class Application {
		public static string persistentDataPath { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel (string name) { Host.LoadLevel(Host.SceneIndex(name)); }
		public static void LoadLevel (int index) { Host.LoadLevel(index); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position, deltaPosition;
	}

	/// <summary>One finger that is also the mouse, as on a phone.</summary>
	public static class Input {
		static bool held, wasHeld, nextHeld;
		static Vector2 next;
		static HashSet<string> keys = new HashSet<string>();
		internal static HashSet<string> nextKeys = new HashSet<string>();

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch (int index) { return touches[index]; }
		public static bool GetMouseButton (int button) { return held; }
		public static bool GetMouseButtonDown (int button) { return held && !wasHeld; }
		public static bool GetMouseButtonUp (int button) { return !held && wasHeld; }
		public static bool GetKey (string name) { return keys.Contains(name); }
		public static bool GetKeyDown (KeyCode key) { return keys.Contains(key.ToString().ToLower()); }

		internal static void Pointer (bool down, float x, float y) {
			nextHeld = down;
			next = new Vector2(x, y);
		}

		internal static void Reset () {
			held = wasHeld = nextHeld = false;
			touches = new Touch[0];
			nextKeys.Clear();
		}

		internal static void Next () {
			Vector2 last = new Vector2(mousePosition.x, mousePosition.y);
			wasHeld = held;
			held = nextHeld;
			mousePosition = new Vector3(next.x, next.y, 0);
			keys = nextKeys;
			nextKeys = new HashSet<string>();
			Touch touch = new Touch { position = next, deltaPosition = wasHeld ? next - last : new Vector2(0, 0) };
			touch.phase = !wasHeld ? TouchPhase.Began : !held ? TouchPhase.Ended : touch.deltaPosition.x != 0 || touch.deltaPosition.y != 0 ? TouchPhase.Moved : TouchPhase.Stationary;
			touches = held || wasHeld ? new[] { touch } : new Touch[0];
		}
	}

	/// <summary>Kept as key=value lines in prefs.txt in persistentDataPath, written at each change.</summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, string> prefs;

		static string file { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }
		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				return prefs;
			}
		}

		public static int GetInt (string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue; }
		public static string GetString (string key, string defaultValue = "") { return Prefs.TryGetValue(key, out string value) ? value : defaultValue; }
		public static void SetInt (string key, int value) { SetString(key, value.ToString()); }
		public static void SetString (string key, string value) {
			Prefs[key] = value;
			Save();
		}
		public static void DeleteAll () {
			Prefs.Clear();
			Save();
		}
		public static void Save () { File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
	}

	public static class Screen {
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	public static class GUI {
		/// <summary>True on a mouse-up inside position; GUI's origin is the top left.</summary>
		public static bool Button (Rect position, string text) {
			return Input.GetMouseButtonUp(0) && position.Contains(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}
	}
}
