// Stand-in for the Unity engine's object model (not the engine): objects, components, the
// transform hierarchy, MonoBehaviour lifecycle and coroutines, Instantiate, Time, Input,
// Application, Screen, Resources and the few assets the scripts touch. Nothing is rendered.
// The frame loop that drives it is StandIn.Engine (stubs/Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyQueued;
		[NonSerialized] string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives the name alone, unlike Unity, which appends the type in brackets.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			StandIn.Engine.QueueDestroy(obj);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)StandIn.Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)StandIn.Cloner.Clone(original, parent); }
		/// <summary>
		/// worldPositionStays is ignored: the copy keeps the original's local position under the
		/// new parent, which Unity does only when it is false.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)StandIn.Cloner.Clone(original, parent); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are searched, so FindObjectsOfType<GameObject> gives an empty array
			// here, unlike Unity.
			return StandIn.Engine.LiveComponents().Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal RectTransform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform, unlike Unity, where a new GameObject has a plain
			// Transform.
			_transform = new RectTransform();
			_transform._gameObject = this;
			components.Add(_transform);
			StandIn.Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			StandIn.Engine.OnActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			components.Add(c);
			if (activeInHierarchy) StandIn.Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject._transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

		public T GetComponentInParent<T>()
		{
			// Components on inactive objects are found too, unlike Unity's GetComponentInParent,
			// which by default skips them.
			for (var t = transform; t != null; t = t._parent) {
				var c = t._gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && o == null)) return c;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			CollectInChildren(transform, list, includeInactive);
			return list.ToArray();
		}

		static void CollectInChildren<T>(Transform t, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !t._gameObject.activeInHierarchy) return;
			list.AddRange(t._gameObject.GetComponents<T>());
			foreach (var child in t._children.ToList()) CollectInChildren(child, list, includeInactive);
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> _children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

		public void SetAsLastSibling()
		{
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Add(this);
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent is null || newParent.destroyed) newParent = null;
			var worldPos = position;
			var worldRot = rotation;
			var worldScale = lossyScale;
			bool was = _gameObject.activeInHierarchy;
			if (_parent != null) _parent._children.Remove(this);
			_parent = newParent;
			if (_parent != null) _parent._children.Add(this);
			if (worldPositionStays) {
				position = worldPos;
				rotation = worldRot;
				var ps = _parent == null ? Vector3.one : _parent.lossyScale;
				localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			StandIn.Engine.OnActiveChanged(_gameObject, was);
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : Mul(_parent.rotation, localRotation); }
			set { localRotation = _parent == null ? value : Mul(Inverse(_parent.rotation), value); }
		}

		public Vector3 lossyScale {
			get {
				var s = localScale;
				return _parent == null ? s : Vector3.Scale(_parent.lossyScale, s);
			}
		}

		public Vector3 forward { get { return Rotate(rotation, new Vector3(0, 0, 1)); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = localPosition + Rotate(localRotation, Vector3.Scale(localScale, p));
			return _parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			var v = Rotate(Inverse(localRotation), p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Vector3 TransformVector(Vector3 v)
		{
			var local = Rotate(localRotation, Vector3.Scale(localScale, v));
			return _parent == null ? local : _parent.TransformVector(local);
		}

		public Vector3 InverseTransformVector(Vector3 v)
		{
			if (_parent != null) v = _parent.InverseTransformVector(v);
			v = Rotate(Inverse(localRotation), v);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		/// <summary>
		/// Always the identity matrix, whatever the position, rotation and scale.
		/// </summary>
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.identity; } }

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inverse(q));
			return new Vector3(r.x, r.y, r.z);
		}
	}

	/// <summary>The stand-in has no anchors: a rect is its sizeDelta around its pivot.</summary>
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
			else sizeDelta = new Vector2(sizeDelta.x, size);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			// Setting enabled sends no OnEnable or OnDisable, unlike Unity.
			set { m_Enabled = value; }
		}

		public bool isActiveAndEnabled { get { return m_Enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}

	public sealed class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator routine;
		internal float waitUntil;
		internal bool waitEndOfFrame;
		internal bool done;
		internal Coroutine(IEnumerator routine) { this.routine = routine; stack.Push(routine); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// The coroutine starts even on an inactive object, unlike Unity, which refuses it and
			// logs an error.
			var co = new Coroutine(routine);
			coroutines.Add(co);
			StandIn.Engine.Step(this, co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.done = true;
			coroutines.Remove(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in coroutines.Where(c => c.routine == routine).ToList()) StopCoroutine(co);
		}

		public void StopAllCoroutines()
		{
			foreach (var co in coroutines) co.done = true;
			coroutines.Clear();
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// No Awake or OnEnable is sent to the new instance, unlike Unity.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, D = 100, M = 109, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>From the SW_DATA_PATH setting, else a folder in the user's home.</summary>
		public static string persistentDataPath {
			get {
				var path = Environment.GetEnvironmentVariable("SW_DATA_PATH");
				if (string.IsNullOrEmpty(path)) {
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "word-puzzle");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void OpenURL(string url) { Console.Out.WriteLine("[open url] " + url); }
		/// <summary>
		/// Only raises the quit flag; OnApplicationQuit is sent by StandIn.Engine.Quit, not here.
		/// </summary>
		public static void Quit() { StandIn.Engine.quitRequested = true; }
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		static int _width = 1280, _height = 720;
		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static bool fullScreen { get; set; }
		/// <summary>
		/// Always 1920×1080 at 60, whatever SetResolution set.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			_width = width;
			_height = height;
			fullScreen = fullscreen;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Always 0, so Play never makes isPlaying true.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public class Texture : Object
	{
		public int width { get; internal set; } = 1;
		public int height { get; internal set; } = 1;
	}

	public class Texture2D : Texture { }

	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
	}

	public class Material : Object
	{
		public Color color = Color.white;
		[SerializeField] Vector2 m_MainTexOffset;
		/// <summary>The stand-in keeps one texture offset, whatever the property name.</summary>
		public Vector2 GetTextureOffset(string name) { return m_MainTexOffset; }
		public void SetTextureOffset(string name, Vector2 value) { m_MainTexOffset = value; }
	}

	public static class Resources
	{
		/// <summary>Files in the Resources folder beside the program: text as TextAsset, audio as AudioClip.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			var dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
			if (file == null) return null;
			switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".wav": case ".ogg": case ".mp3":
					return new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
				default:
					return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
			}
		}

		public static Object Load(string path, Type type)
		{
			var asset = Load(path);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		public static void UnloadAsset(Object asset) { }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float fieldOfView = 60f;
		public TransparencySortMode transparencySortMode;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
	}

	public enum TransparencySortMode { Default, Perspective, Orthographic }

	public class CanvasRenderer : Component { }

	public class MeshRenderer : Component
	{
		public Material material = new Material();
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		public bool mute;
		[NonSerialized] float playingUntil = -1f;

		public bool isPlaying { get { return Time.time < playingUntil; } }
		public void Play() { if (clip != null) playingUntil = Time.time + clip.length; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }

	/// <summary>
	/// The type is not read: AddComponent here adds no required component, unlike Unity, which adds
	/// it first.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { }
}
