// Engine stand-in: a plain replacement for the Unity engine, which can't run here. It holds the members
// that src/ calls and what example/ needs to play the engine's part (Engine: scenes and frames; the
// host sets Screen, Input and the assets in Resources). It renders, plays and opens nothing itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Host side: the objects of the scene, the pending Invoke calls, scene loading and frames.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static bool loading;
		static List<GameObject> sceneObjects = new List<GameObject>();

		/// <summary>
		/// Runs the host's build of a scene or of assets: what it makes wakes only once the build has set its fields.
		/// </summary>
		public static List<GameObject> Build(Action build)
		{
			int first = scene.Count;
			loading = true;
			build();
			loading = false;
			List<GameObject> built = scene.Skip(first).ToList();
			foreach (GameObject go in built)
			{
				if (go && go.activeSelf) go.Activate(go.components);
			}
			return built;
		}

		/// <summary>
		/// Leaves the current scene (its objects go, those made while it ran stay) and loads another.
		/// </summary>
		public static void LoadScene(Action build)
		{
			sceneObjects.ForEach(Object.Destroy);
			sceneObjects = Build(build);
		}

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started && b.gameObject.activeSelf))
			{
				behaviour.started = true;
				behaviour.Send("Start");
			}
			SendAll("Update");
			foreach (var call in invokes.Where(c => c.time <= Time.time).ToList())
			{
				invokes.Remove(call);
				if (call.target) call.target.Send(call.method);
			}
			SendAll("LateUpdate");
			Input.mouseDown = Input.mouseUp = false;
			Input.keyDown = KeyCode.None;
		}

		public static void Pause(bool isPause)
		{
			SendAll("OnApplicationPause", isPause);
		}

		static List<MonoBehaviour> Behaviours()
		{
			return scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		static void SendAll(string message, params object[] args)
		{
			foreach (MonoBehaviour behaviour in Behaviours())
			{
				if (behaviour && behaviour.gameObject.activeSelf) behaviour.Send(message, args);
			}
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object obj) { return obj != null && !obj.destroyed; }

		public static Object Instantiate(Object original) { return Instantiate(original, Vector3.zero, Quaternion.identity); }

		/// <summary>
		/// Puts a copy of a prefab, with copies of its components, into the scene and wakes it.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be copied here, the rotation is ignored, and each component is
			// a shallow copy, so a list field is shared with the prefab. Unity also clones single
			// components, applies the rotation and copies serialized lists.
			GameObject prefab = (GameObject)original;
			GameObject copy = new GameObject(prefab.name + "(Clone)");
			copy.transform.position = position;
			foreach (Component component in prefab.components)
			{
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			copy.Activate(copy.components);
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// Takes effect at once and calls neither OnDisable nor OnDestroy, unlike Unity, which
			// destroys after the current Update loop and sends both.
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				Engine.scene.Remove(go);
				go.components.ForEach(c => c.destroyed = true);
			}
		}

	}

	public class GameObject : Object
	{
		public readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.scene.Add(this);
		}

		public static GameObject Find(string name)
		{
			return Engine.scene.FirstOrDefault(g => g.activeSelf && g.name == name);
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			// While a build runs, Awake waits for Build to finish, unlike Unity, which wakes an
			// added component inside AddComponent.
			if (Live) Activate(new[] { component });
			return component;
		}

		public void SetActive(bool value)
		{
			bool wake = value && !activeSelf;
			// Turning an object off sends no OnDisable here, unlike Unity.
			activeSelf = value;
			if (wake && Live) Activate(components);
		}

		bool Live { get { return activeSelf && !Engine.loading && Engine.scene.Contains(this); } }

		/// <summary>
		/// Awake the first time a component becomes active, then OnEnable; nothing more once the object is destroyed.
		/// </summary>
		internal void Activate(IEnumerable<Component> which)
		{
			foreach (MonoBehaviour behaviour in which.OfType<MonoBehaviour>().ToList())
			{
				if (!behaviour.awoken)
				{
					behaviour.awoken = true;
					behaviour.Send("Awake");
				}
				if (destroyed) return;
				behaviour.Send("OnEnable");
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		/// <summary>Set by LookAt.</summary>
		public Vector3 forward = new Vector3(0, 0, 1);

		/// <summary>
		/// Only stores the direction, with no rotation to derive it from, unlike Unity, which
		/// rotates the transform.
		/// </summary>
		public void LookAt(Vector3 target) { forward = (target - position).normalized; }
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Time.time + time)); }

		public void CancelInvoke() { Engine.invokes.RemoveAll(c => c.target == this); }

		internal void Send(string message, params object[] args)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) method.Invoke(this, args);
		}
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class GUISkin : Object { }

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		readonly Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>Coordinates outside the texture are clamped to its edge.</summary>
		public Color GetPixel(int x, int y) { return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)]; }

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		/// <summary>
		/// The rect and pivot are ignored here and the sprite takes the texture's name; Unity crops
		/// to the rect and uses the pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
	}

	public class GUITexture : Component
	{
		public Rect pixelInset;
	}

	public class AudioSource : Component
	{
		float start, offset;
		public bool isPlaying { get; private set; }

		/// <summary>The position in seconds, which runs on with the game's time while playing.</summary>
		public float time
		{
			get { return isPlaying ? offset + Time.time - start : offset; }
			set { offset = value; start = Time.time; }
		}

		public void Play()
		{
			start = Time.time;
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
			offset = 0;
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum RuntimePlatform { Android, WindowsEditor }

	public static class Application
	{
		public static RuntimePlatform platform;
		public static int targetFrameRate;
		/// <summary>Host side: the level that the game asked for, which the host loads.</summary>
		public static string levelToLoad;

		public static void LoadLevel(string name)
		{
			// Only records the name for the host's FollowLevel; Unity loads that level itself.
			Debug.Log("LoadLevel " + name);
			levelToLoad = name;
		}

		/// <summary>
		/// Only logs the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width, height, sleepTimeout;
		public static float dpi;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class QualitySettings
	{
		public static int level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	public enum KeyCode { None, Escape }

	/// <summary>
	/// The host sets the pointer and what was pressed or released this frame.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseDown, mouseUp;
		public static KeyCode keyDown;

		/// <summary>
		/// Only button 0 can ever be down here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		/// <summary>
		/// At most one key per frame, since keyDown holds a single KeyCode; Unity reports every key
		/// pressed that frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return key == keyDown; }
	}

	/// <summary>
	/// Host side: Add registers an asset as the engine's asset loader would; a GameObject leaves the scene as a prefab.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { return assets.GetValueOrDefault(path); }

		public static void Add(string path, Object asset)
		{
			assets[path] = asset;
			if (asset is GameObject go) Engine.scene.Remove(go);
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt in the working folder, one "key=value" line each, written by Save.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FileName))
					{
						foreach (string line in File.ReadAllLines(FileName))
						{
							values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }

		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }

		public static string GetString(string key, string defaultValue) { return Values.GetValueOrDefault(key, defaultValue); }

		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

		public static void SetString(string key, string value) { Values[key] = value; }

		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Nothing reaches the file except through Save; Unity also writes PlayerPrefs when the
		/// application quits.
		/// </summary>
		public static void Save() { File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static int Max(int a, int b) { return Math.Max(a, b); }

		public static int Min(int a, int b) { return Math.Min(a, b); }

		public static float Sin(float f) { return (float)Math.Sin(f); }

		public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }

		public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }

		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float sqrMagnitude { get { return x * x + y * y; } }
		/// <summary>
		/// A zero vector gives NaN components here, while Unity returns the zero vector for a
		/// vector too short to normalize.
		/// </summary>
		public Vector2 normalized { get { return this * (1f / (float)Math.Sqrt(sqrMagnitude)); } }

		public static Vector2 operator *(Vector2 v, float d) { return new Vector2(v.x * d, v.y * d); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		/// <summary>
		/// As with Vector2, zero length gives NaN here where Unity gives zero.
		/// </summary>
		public Vector3 normalized { get { return this * (1f / magnitude); } }

		public void Normalize() { this = normalized; }

		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

		public static Vector3 operator *(Vector3 v, float d) { return new Vector3(v.x * d, v.y * d, v.z * d); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Degrees; z turns first, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z) { return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1); }

		static Quaternion Axis(float degrees, float x, float y, float z)
		{
			double half = degrees * Math.PI / 360;
			float sin = (float)Math.Sin(half);
			return new Quaternion(x * sin, y * sin, z * sin, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 axis = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(axis, v) * 2;
			return v + t * q.w + Vector3.Cross(axis, t);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F1}, y:{1:F1}, width:{2:F1}, height:{3:F1})", x, y, width, height); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1); } }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}
}
