// Stand-in for the UnityEngine members that src/ calls, not the engine: nothing is drawn or heard,
// physics is boxes only. Engine.Frame, Engine.Reset, GameObject.CreatePrefab and the settable
// fields of Input, Time, Application and Camera are here for example/, which plays the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			float distance = Distance(current, target);
			return distance <= maxDistanceDelta ? target : current + (target - current) / distance * maxDistanceDelta;
		}

		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			float length = vector.magnitude;
			return length > maxLength ? vector / length * maxLength : vector;
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		/// <summary>
		/// The rotation that turns +z to forward and +y as near to upwards as it can.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward / forward.magnitude;
			Vector3 r = Vector3.Cross(upwards, f);
			r = r / r.magnitude;
			Vector3 u = Vector3.Cross(f, r);
			float trace = r.x + u.y + f.z;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			float t = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
			return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, t / 4, (r.y - u.x) / t);
		}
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

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Transform transform;
	}

	public struct Bounds
	{
		public Vector3 min, max;

		public bool Contains(Vector3 p)
		{
			return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
		}

		public bool Intersects(Bounds b)
		{
			return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		}

		/// <summary>
		/// Slab test: the distance along the ray to where it enters the box, 0 when it starts inside.
		/// </summary>
		public bool IntersectRay(Ray ray, out float distance)
		{
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						far = float.NegativeInfinity;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = Math.Max(near, 0);
			return near <= far && far >= 0;
		}
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();

		/// <summary>
		/// The upper bound is excluded.
		/// </summary>
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
		/// <summary>
		/// Here max is never returned, since NextDouble stays below 1. Unity's float Range can
		/// return max itself.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static int targetFrameRate;
		public static RuntimePlatform platform;
		/// <summary>
		/// The level that LoadLevel asked for last; null before any.
		/// </summary>
		public static string loadedLevelName;

		/// <summary>
		/// This only records the name: no scene is unloaded or loaded, unlike Unity's LoadLevel.
		/// </summary>
		public static void LoadLevel(string name) { loadedLevelName = name; }
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>
	/// The start sets the fields for the next frame; Engine.Frame clears the one-frame ones after it.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseButtonDown, mouseButtonUp;
		public static List<KeyCode> keysDown = new List<KeyCode>();
		public static List<Touch> touches = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// Any button other than 0 always gives false here, while Unity also reports the right and
		/// middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }

		internal static void Clear()
		{
			mouseButtonDown = mouseButtonUp = false;
			keysDown.Clear();
			touches.Clear();
		}
	}

	public class Object
	{
		string m_name;
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

		/// <summary>
		/// Clones the game object with its children and components into the scene, active as the original.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Engine.Clone copies only the components' public fields. Unity's Instantiate also
			// copies private fields marked SerializeField.
			GameObject clone = Engine.Clone((GameObject)original);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			Engine.Awake(clone);
			return clone;
		}

		public static void Destroy(Object obj, float t = 0) { Engine.Later(obj, null, t); }
	}

	public sealed class GameObject : Object
	{
		internal bool m_active = true, m_prefab;
		internal List<Component> m_components = new List<Component>();
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine.s_objects.Add(this);
		}

		/// <summary>
		/// A root that stays out of the scene: its scripts do not run and finds and physics do not see it.
		/// </summary>
		public static GameObject CreatePrefab(string name) { return new GameObject(name) { m_prefab = true }; }

		public Transform transform { get { return (Transform)m_components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool inScene { get { return !m_destroyed && !transform.root.gameObject.m_prefab; } }

		public void SetActive(bool value)
		{
			// Only scripts not yet awoken get Awake here. No OnEnable or OnDisable is sent, unlike
			// Unity.
			m_active = value;
			Engine.Awake(this);
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			m_components.Add(component);
		}

		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			Attach(component);
			Engine.Awake(this);
			return component;
		}

		public T GetComponent<T>() where T : Component { return m_components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() where T : Component
		{
			// Inactive children are searched too, whereas Unity's GetComponentInChildren without
			// arguments skips inactive objects.
			return GetComponent<T>() ?? transform.m_children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		public static GameObject Find(string name) { return Engine.Scene.FirstOrDefault(o => o.name == name); }
		/// <summary>
		/// A tag that no active object carries gives null here, or an empty array below. Unity
		/// throws for a tag not defined in the project's tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Scene.FirstOrDefault(o => o.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Scene.Where(o => o.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool m_awoken, m_started;

		public void Invoke(string methodName, float time) { Engine.Later(this, methodName, time); }

		/// <summary>
		/// Calls the script's own method of that name, if it has one, as the engine sends a message.
		/// </summary>
		internal void Send(string message, params object[] args)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
				return;
			try
			{
				method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	public class Transform : Component
	{
		Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Setting it keeps the world position and rotation.
		/// </summary>
		public Transform parent
		{
			get { return m_parent; }
			// World position and rotation are kept, but localScale is left unchanged. Unity's
			// parent setter also adjusts the scale to keep the world scale.
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				SetParent(value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParent(Transform value)
		{
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = value;
			if (value != null)
				value.m_children.Add(this);
		}

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null)
				p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		/// <summary>
		/// Only a direct child with exactly this name is found. Unity also accepts a path such as
		/// Parent/Child.
		/// </summary>
		public Transform Find(string name) { return m_children.FirstOrDefault(c => c.name == name); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

		public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }

		/// <summary>
		/// The world box around the object's turned and scaled unit box.
		/// </summary>
		internal Bounds WorldBox()
		{
			Bounds box = new Bounds { min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue) };
			for (int i = 0; i < 8; i++)
			{
				Vector3 c = TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
				box.min = new Vector3(Math.Min(box.min.x, c.x), Math.Min(box.min.y, c.y), Math.Min(box.min.z, c.z));
				box.max = new Vector3(Math.Max(box.max.x, c.x), Math.Max(box.max.y, c.y), Math.Max(box.max.z, c.z));
			}
			return box;
		}
	}

	public class Texture2D : Object
	{
		/// <summary>
		/// The width and height are dropped here, while Unity's texture keeps them.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class Material : Object
	{
		public Texture2D mainTexture;
		public Color color = new Color(1, 1, 1, 1);
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>(), m_scales = new Dictionary<string, Vector2>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public Vector2 GetTextureOffset(string propertyName) { return m_offsets.GetValueOrDefault(propertyName); }
		public Vector2 GetTextureScale(string propertyName) { return m_scales.GetValueOrDefault(propertyName); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		/// <summary>
		/// Reading material returns the shared material itself. Unity's getter makes a copy for
		/// this renderer on first use, so the shared one is left alone.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Bounds bounds { get { return transform.WorldBox(); } }
	}

	/// <summary>
	/// A box the size of its transform's unit box.
	/// </summary>
	public class Collider : Component
	{
		public bool isTrigger;

		public Bounds bounds { get { return transform.WorldBox(); } }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Animation : Component
	{
		public bool isPlaying;

		/// <summary>
		/// Only the flag is set, and it stays true. Unity plays the default clip and clears
		/// isPlaying when it ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying;
		/// <summary>
		/// Every clip PlayClipAtPoint was given, in order.
		/// </summary>
		public static List<AudioClip> played = new List<AudioClip>();

		/// <summary>
		/// Nothing is heard, and isPlaying stays true until Pause or Stop. In Unity it turns false
		/// when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { played.Add(clip); }
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	/// <summary>
	/// Orthographic, looking along +z: the screen's pixels map linearly onto its view.
	/// </summary>
	public class Camera : Component
	{
		public float orthographicSize = 5;
		public int pixelWidth, pixelHeight;

		public static Camera main
		{
			get { return Engine.Scene.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}

		float halfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }

		/// <summary>
		/// position.z is the distance in front of the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / pixelWidth * 2 - 1) * halfWidth, c.y + (position.y / pixelHeight * 2 - 1) * orthographicSize, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(((position.x - c.x) / halfWidth + 1) * pixelWidth / 2, ((position.y - c.y) / orthographicSize + 1) * pixelHeight / 2, position.z - c.z);
		}

		/// <summary>
		/// The ray always runs along +z, whatever the camera's rotation. Unity's ray follows the
		/// way the camera faces.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward); }
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest active collider, trigger or not, that the ray meets within distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in Engine.Active<Collider>())
			{
				float d;
				if (collider.bounds.IntersectRay(ray, out d) && d <= distance)
				{
					distance = d;
					found = true;
					hitInfo.point = ray.origin + ray.direction * d;
					hitInfo.transform = collider.transform;
				}
			}
			return found;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Reads the file under the output's Resources folder that path names without its extension.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			// Only TextAsset loads here, from files beside the program. Unity's Resources.Load
			// returns other asset types as well.
			if (file == null || systemTypeInstance != typeof(TextAsset))
				return null;
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}

	/// <summary>
	/// Plays the engine's frame for the start: scripts' messages, Invoke and Destroy, and triggers.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		static List<Tuple<Object, string, float>> s_later = new List<Tuple<Object, string, float>>();
		static HashSet<Tuple<Collider, Collider>> s_touching = new HashSet<Tuple<Collider, Collider>>();

		/// <summary>
		/// The active objects of the scene.
		/// </summary>
		internal static IEnumerable<GameObject> Scene { get { return s_objects.Where(o => o.inScene && o.activeInHierarchy); } }

		internal static List<T> Active<T>() { return Scene.SelectMany(o => o.m_components.OfType<T>()).ToList(); }

		/// <summary>
		/// Empties the scene and sets time, input, sound and level back to their start.
		/// </summary>
		public static void Reset()
		{
			s_objects.Clear();
			s_later.Clear();
			s_touching.Clear();
			Time.time = Time.deltaTime = 0;
			Input.Clear();
			AudioSource.played.Clear();
			AudioListener.pause = false;
			Application.loadedLevelName = null;
		}

		/// <summary>
		/// Advances time, runs Start where due and Update on the active scripts, then due Invokes and
		/// Destroys, then the triggers; the one-frame input is cleared after it.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			List<MonoBehaviour> scripts = Active<MonoBehaviour>();
			foreach (MonoBehaviour script in scripts.Where(s => !s.m_started))
			{
				script.m_started = true;
				script.Send("Start");
			}
			foreach (MonoBehaviour script in scripts)
			{
				if (script.gameObject.inScene && script.gameObject.activeInHierarchy)
					script.Send("Update");
			}
			foreach (Tuple<Object, string, float> due in s_later.Where(l => l.Item3 <= Time.time).ToList())
			{
				s_later.Remove(due);
				if (due.Item2 != null)
					((MonoBehaviour)due.Item1).Send(due.Item2);
				else
					Remove(((GameObject)due.Item1).transform);
			}
			CheckTriggers();
			Input.Clear();
		}

		internal static void Later(Object target, string method, float delay) { s_later.Add(Tuple.Create(target, method, Time.time + delay)); }

		static void Remove(Transform t)
		{
			t.gameObject.m_destroyed = true;
			s_objects.Remove(t.gameObject);
			foreach (Transform child in t.m_children.ToList())
				Remove(child);
			t.SetParent(null);
		}

		/// <summary>
		/// Sends Awake once to each script that is now active in the scene.
		/// </summary>
		internal static void Awake(GameObject go)
		{
			if (!go.inScene || !go.activeInHierarchy)
				return;
			foreach (MonoBehaviour script in go.m_components.OfType<MonoBehaviour>().Where(s => !s.m_awoken).ToList())
			{
				script.m_awoken = true;
				script.Send("Awake");
			}
			foreach (Transform child in go.transform.m_children.ToList())
				Awake(child.gameObject);
		}

		/// <summary>
		/// Copies the hierarchy, then the public fields of its components; a field that points inside the
		/// hierarchy points at the copy.
		/// </summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(original, null, map);
			foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
			{
				foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = field.GetValue(pair.Key);
					object mapped;
					field.SetValue(pair.Value, value != null && map.TryGetValue(value, out mapped) ? mapped : value);
				}
			}
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(original.name) { tag = original.tag, m_active = original.m_active };
			go.transform.SetParent(parent);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (Component component in original.m_components.Skip(1))
			{
				Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
				go.Attach(copy);
				map[component] = copy;
			}
			foreach (Transform child in original.transform.m_children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		/// <summary>
		/// Pairs of active colliders, one a trigger, whose boxes start or stop overlapping send
		/// OnTriggerEnter or OnTriggerExit to the scripts of each side. A pair that loses a side to
		/// deactivation sends nothing.
		/// </summary>
		static void CheckTriggers()
		{
			List<Collider> colliders = Active<Collider>();
			List<Bounds> boxes = colliders.Select(c => c.bounds).ToList();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if ((colliders[i].isTrigger || colliders[j].isTrigger) && boxes[i].Intersects(boxes[j]))
						now.Add(Tuple.Create(colliders[i], colliders[j]));
			HashSet<Tuple<Collider, Collider>> before = s_touching;
			s_touching = now;
			foreach (Tuple<Collider, Collider> pair in now.Where(p => !before.Contains(p)))
				SendPair("OnTriggerEnter", pair);
			foreach (Tuple<Collider, Collider> pair in before.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
				SendPair("OnTriggerExit", pair);
		}

		static void SendPair(string message, Tuple<Collider, Collider> pair)
		{
			foreach (MonoBehaviour script in pair.Item1.gameObject.m_components.OfType<MonoBehaviour>().ToList())
				script.Send(message, pair.Item2);
			foreach (MonoBehaviour script in pair.Item2.gameObject.m_components.OfType<MonoBehaviour>().ToList())
				script.Send(message, pair.Item1);
		}
	}
}
