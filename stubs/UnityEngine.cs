// Stand-in for the Unity engine (UnityEngine), which does not run here: only the members that the
// scripts call, plus Engine, which runs a scene's frames as the host would. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (Gone(a) && Gone(b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Copies a GameObject and its components into the scene.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var source = (GameObject)original;
			var copy = new GameObject(source.name + "(Clone)") { activeSelf = source.activeSelf };
			// Children are not copied, and each component is a shallow clone that keeps the
			// original's awoken and started flags, so the copy never receives Awake. Unity copies
			// the child hierarchy and calls Awake on the new scripts at once.
			foreach (var c in source.components)
				copy.components.Add(c.CopyTo(copy));
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.objects.Add(copy);
			return copy;
		}

		public static void Destroy(Object o) => ((GameObject)o).dying = true;
		public static void DontDestroyOnLoad(Object o) => ((GameObject)o).kept = true;
	}

	public class GameObject : Object
	{
		public Transform transform;
		public bool activeSelf = true;
		public List<Component> components = new List<Component>();
		internal bool dying, kept;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
		}

		/// <summary>
		/// Only the flag changes. Unity also sends OnEnable or OnDisable and deactivates the
		/// object's children along with it.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public AudioSource audio => GetComponent<AudioSource>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		/// <summary>Active objects only.</summary>
		public static GameObject Find(string name) => Engine.objects.Find(o => o.activeSelf && o.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public AudioSource audio => gameObject.audio;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		internal Component CopyTo(GameObject owner)
		{
			var c = (Component)MemberwiseClone();
			c.gameObject = owner;
			return c;
		}
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour { internal bool awoken, started; }

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public List<Transform> children = new List<Transform>();
		/// <summary>Finds inactive children too.</summary>
		public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
	}

	/// <summary>A circle of this radius, for overlap tests.</summary>
	public class Collider2D : Component { public float radius = 0.3f; }
	public class SpriteRenderer : Component { public Sprite sprite; }
	public class TextMesh : Component { public string text; }
	public class Animator : Behaviour { }
	public class ParticleSystem : Component
	{
		public bool isPaused;
		public void Play() => isPaused = false;
		public void Pause() => isPaused = true;
	}
	public class AudioSource : Component
	{
		public AudioClip clip;
		public void Play() => Engine.Log("sound: " + (clip == null ? gameObject.name : clip.name));
		public void PlayOneShot(AudioClip clip) => Engine.Log("sound: " + clip.name);
	}
	public class Texture : Object { public Texture(string name) { this.name = name; } }
	public class Sprite : Object { public Sprite(string name) { this.name = name; } }
	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
	public enum TextAnchor { LowerCenter }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3();
		public static Vector3 right => new Vector3(1, 0, 0);
		public float magnitude => (float)Math.Sqrt(Dot(this, this));
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
	}

	/// <summary>Holds its Euler angles only.</summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;
		public static Quaternion identity => new Quaternion();
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Abs(float f) => Math.Abs(f);
		public static float Acos(float f) => (float)Math.Acos(f);
	}

	public static class Random
	{
		/// <summary>
		/// The float Range below never returns its second bound, because NextDouble stays below 1,
		/// whereas Unity's float Range includes max.
		/// </summary>
		internal static System.Random rng = new System.Random(0);
		/// <summary>max excluded.</summary>
		public static int Range(int min, int max) => rng.Next(min, max);
		/// <summary>Either order of the bounds.</summary>
		public static float Range(float a, float b) => a + (float)rng.NextDouble() * (b - a);
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f, deltaTime = 0.02f;
	}

	public static class Input
	{
		internal static bool tap;
		/// <summary>
		/// Any button reads as the tap here, whereas Unity tells the buttons apart.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => tap;
	}

	/// <summary>In memory, for one launch.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values = new Dictionary<string, int>();
		/// <summary>
		/// Values live only in memory and are lost when the process ends, whereas Unity saves them
		/// to disk.
		/// </summary>
		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
	}

	public static class Application
	{
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) => Engine.pendingScene = name;
	}

	public static class Screen
	{
		public static int width = 800, height = 480;
	}

	public static class GUI
	{
		public static Color color;
		/// <summary>The alpha that the last texture was drawn with.</summary>
		public static float drawnAlpha;
		public static void DrawTexture(Rect position, Texture image) => drawnAlpha = color.a;
	}

	/// <summary>
	/// Runs scenes as the host engine would: on a load, Awake on every new script; each frame Start
	/// once, FixedUpdate, OnTriggerEnter2D for colliders that start to overlap, Update, OnGUI; then
	/// destroyed objects leave and a requested scene is loaded. Messages are found by name.
	/// </summary>
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		public static List<string> log = new List<string>();
		/// <summary>Lays out the named scene's objects.</summary>
		public static Action<string> build;
		public static string scene;
		public static int frames, sceneFrames;
		internal static string pendingScene;
		internal static Dictionary<Type, object> singletons = new Dictionary<Type, object>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		public static float time => frames * Time.deltaTime;
		public static float sceneTime => sceneFrames * Time.deltaTime;

		/// <summary>A new launch: all the stand-ins' state is reset.</summary>
		public static void Reset(int seed)
		{
			objects.Clear();
			log.Clear();
			touching.Clear();
			singletons.Clear();
			PlayerPrefs.values.Clear();
			Random.rng = new System.Random(seed);
			GUI.color = new Color(1, 1, 1, 1);
			frames = 0;
			pendingScene = null;
		}

		public static void Log(string line)
		{
			line = $"{time,6:0.00}s {line}";
			log.Add(line);
			Console.WriteLine(line);
		}

		public static void Load(string name)
		{
			Log("scene: " + name);
			foreach (var o in objects.Where(o => !o.kept))
				o.destroyed = true;
			objects.RemoveAll(o => o.destroyed);
			scene = name;
			sceneFrames = 0;
			pendingScene = null;
			build(name);
			// Awake goes to scripts on inactive objects too, whereas Unity delays Awake until the
			// object is first activated.
			foreach (var b in Scripts(false))
				if (!b.awoken)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
		}

		public static void Frame(bool tap)
		{
			Input.tap = tap;
			frames++;
			sceneFrames++;
			if (tap)
				Log("tap");
			foreach (var b in Scripts(true))
				if (!b.started)
				{
					b.started = true;
					Send(b, "Start");
				}
			// FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
			// times, depending on the frame's length.
			Call("FixedUpdate");
			var colliders = objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Collider2D>()).Where(c => c != null).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var a = colliders[i];
					var b = colliders[j];
					var d = a.transform.position - b.transform.position;
					d.z = 0;
					// Triggers here are bare circle overlaps. Unity also requires a Rigidbody2D
					// and a collider marked as a trigger.
					if (d.magnitude >= a.radius + b.radius)
						continue;
					now.Add((a, b));
					if (!touching.Contains((a, b)))
					{
						Trigger(a.gameObject, b);
						Trigger(b.gameObject, a);
					}
				}
			touching = now;
			Call("Update");
			Call("OnGUI");
			foreach (var o in objects.Where(o => o.dying))
				o.destroyed = true;
			objects.RemoveAll(o => o.destroyed);
			if (pendingScene != null)
				Load(pendingScene);
		}

		/// <summary>Calls a script's message, private or not, if it has one.</summary>
		static object Send(Component c, string message, params object[] args) =>
			c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);

		static List<MonoBehaviour> Scripts(bool running) =>
			objects.Where(o => !running || o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => !running || b.enabled).ToList();

		static void Call(string message)
		{
			foreach (var b in Scripts(true))
				Send(b, message);
		}

		static void Trigger(GameObject owner, Collider2D other)
		{
			foreach (var b in owner.components.OfType<MonoBehaviour>())
				Send(b, "OnTriggerEnter2D", other);
		}
	}
}
