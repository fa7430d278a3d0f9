// Stand-in for the engine's player loop (not the engine): the frame loop that calls Awake, Start,
// Update, coroutines, tweens and end-of-frame destroys, the delivery of keys and pointer events,
// and Instantiate's copying of objects. The scripts never call this namespace; the start does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Engine
	{
		public const float FRAME_TIME = 1f / 60f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool quitRequested;

		public static bool QuitRequested { get { return quitRequested; } }

		/// <summary>Forgets every object and resets time, so a new scene starts from nothing.</summary>
		public static void Reset()
		{
			foreach (var go in objects) {
				foreach (var c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			awoken.Clear();
			started.Clear();
			destroyQueue.Clear();
			quitRequested = false;
			Time.time = 0;
			Time.deltaTime = 0;
			Input.down.Clear();
			DG.Tweening.DOTween.KillAll();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<Component> LiveComponents()
		{
			return objects.Where(o => !o.destroyed).SelectMany(o => o.components.Where(c => !c.destroyed)).ToList();
		}

		/// <summary>Finds a method by name on the type or its bases, private ones included.</summary>
		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
			}
			methods[(type, name)] = m;
			return m;
		}

		internal static void Call(Component c, string name)
		{
			var m = Find(c.GetType(), name);
			if (m == null) return;
			try {
				// A message that returns IEnumerator, such as a Start written as a coroutine, is
				// invoked here and its enumerator is dropped, so its body never runs, unlike
				// Unity, which runs it as a coroutine.
				m.Invoke(c, null);
			} catch (TargetInvocationException e) {
				// As the engine does: the error is logged and the frame goes on.
				Debug.LogError(name + " of " + c.GetType().Name + ": " + e.InnerException);
			}
		}

		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour) || awoken.Contains(c) || c.destroyed) return;
			awoken.Add(c);
			Call(c, "Awake");
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			Call(c, "OnEnable");
		}

		/// <summary>Awakens what became active in the hierarchy, and stops the coroutines of what
		/// became inactive.</summary>
		internal static void OnActiveChanged(GameObject go, bool wasActive)
		{
			bool isActive = go.activeInHierarchy;
			if (wasActive == isActive) return;
			// OnEnable and OnDisable go to every awake component of the subtree whatever its
			// enabled flag, unlike Unity, which sends them only to enabled behaviours; Awaken
			// likewise calls OnEnable on a disabled behaviour.
			foreach (var t in Subtree(go.transform)) {
				if (isActive) {
					if (!t.gameObject.activeInHierarchy) continue;
					foreach (var c in t.gameObject.components.ToList()) {
						if (awoken.Contains(c)) Call(c, "OnEnable"); else Awaken(c);
					}
				} else {
					foreach (var c in t.gameObject.components.OfType<MonoBehaviour>()) {
						c.StopAllCoroutines();
						if (awoken.Contains(c)) Call(c, "OnDisable");
					}
				}
			}
		}

		internal static List<Transform> Subtree(Transform root)
		{
			var list = new List<Transform> { root };
			for (int i = 0; i < list.Count; i++) list.AddRange(list[i]._children);
			return list;
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!obj.destroyQueued) {
				obj.destroyQueued = true;
				destroyQueue.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				var tree = Subtree(go.transform);
				foreach (var t in tree) {
					foreach (var c in t.gameObject.components.ToList()) {
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
						// No OnDisable is sent before OnDestroy, unlike Unity, which disables an
						// active, enabled behaviour first.
						if (awoken.Contains(c)) Call(c, "OnDestroy");
					}
				}
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
				foreach (var t in tree) {
					foreach (var c in t.gameObject.components) c.destroyed = true;
					t.gameObject.destroyed = true;
				}
				objects.RemoveAll(o => o.destroyed);
			} else if (obj is Transform tr) {
				// Destroying a Transform destroys its whole GameObject in this stub, unlike Unity,
				// which refuses to destroy a Transform.
				DestroyNow(tr.gameObject);
			} else if (obj is Component c) {
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (awoken.Contains(c)) Call(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else {
				obj.destroyed = true;
			}
		}

		/// <summary>Runs one coroutine on until it waits. Returns false once it has ended.</summary>
		internal static bool Step(MonoBehaviour owner, Coroutine co)
		{
			co.waitEndOfFrame = false;
			while (!co.done) {
				if (co.stack.Count == 0) { co.done = true; break; }
				var top = co.stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogError("Coroutine of " + owner.GetType().Name + ": " + e);
					co.done = true;
					break;
				}
				if (co.done) break;
				if (!moved) { co.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds wait) { co.waitUntil = Time.time + wait.seconds; return true; }
				if (y is WaitForEndOfFrame) { co.waitEndOfFrame = true; return true; }
				// Any other yielded value, a Coroutine included, resumes the next frame, unlike
				// Unity, which waits for a yielded Coroutine to finish.
				return true;
			}
			owner.coroutines.Remove(co);
			return false;
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return LiveComponents().OfType<MonoBehaviour>();
		}

		/// <summary>One frame: Start, Update, coroutines, tweens, end-of-frame coroutines and destroys.</summary>
		public static void Frame()
		{
			// Time moves by a fixed 1/60 s per frame whatever the real time taken or
			// Application.targetFrameRate, unlike Unity, whose deltaTime follows the real frame
			// time.
			Time.deltaTime = FRAME_TIME;
			Time.time += FRAME_TIME;

			foreach (var b in Behaviours()) {
				if (!b.destroyed && b.isActiveAndEnabled && awoken.Contains(b) && started.Add(b)) Call(b, "Start");
			}
			foreach (var b in Behaviours()) {
				if (!b.destroyed && b.isActiveAndEnabled && started.Contains(b)) Call(b, "Update");
			}
			foreach (var b in Behaviours()) {
				foreach (var co in b.coroutines.ToList()) {
					if (b.destroyed || co.done || co.waitEndOfFrame) continue;
					if (Time.time < co.waitUntil) continue;
					Step(b, co);
				}
			}
			DG.Tweening.DOTween.ManualUpdate(FRAME_TIME, FRAME_TIME);
			foreach (var b in Behaviours()) {
				foreach (var co in b.coroutines.ToList()) {
					if (!b.destroyed && !co.done && co.waitEndOfFrame) Step(b, co);
				}
			}
			while (destroyQueue.Count > 0) {
				var list = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			Input.down.Clear();
		}

		/// <summary>Presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.down.Add(key); }

		/// <summary>Quits the way the player does: OnApplicationQuit to every awake behaviour.</summary>
		public static void Quit()
		{
			foreach (var b in Behaviours()) {
				if (awoken.Contains(b)) Call(b, "OnApplicationQuit");
			}
			quitRequested = true;
		}

		/// <summary>The first component of type T on the object or its parents, as ExecuteEvents finds a handler.</summary>
		static T Handler<T>(GameObject go) where T : class
		{
			for (var t = go.transform; t != null; t = t._parent) {
				var h = t.gameObject.components.FirstOrDefault(c => c is T && !(c is Behaviour b && !b.enabled));
				if (h != null) return h as T;
			}
			return null;
		}

		static PointerEventData Event(GameObject go)
		{
			var e = new PointerEventData(EventSystem.current);
			e.position = go.transform.position;
			e.pressPosition = e.position;
			return e;
		}

		/// <summary>Enter, down, up, click and exit on the object, each to its first handler.</summary>
		public static void Click(GameObject go)
		{
			var e = Event(go);
			Handler<IPointerEnterHandler>(go)?.OnPointerEnter(e);
			Handler<IPointerDownHandler>(go)?.OnPointerDown(e);
			Handler<IPointerUpHandler>(go)?.OnPointerUp(e);
			Handler<IPointerClickHandler>(go)?.OnPointerClick(e);
			Handler<IPointerExitHandler>(go)?.OnPointerExit(e);
		}

		/// <summary>A drag of (dx, dy) pixels starting on the object, in a few steps.</summary>
		public static void Drag(GameObject go, float dx, float dy)
		{
			var e = Event(go);
			Handler<IInitializePotentialDragHandler>(go)?.OnInitializePotentialDrag(e);
			Handler<IBeginDragHandler>(go)?.OnBeginDrag(e);
			const int steps = 4;
			for (int i = 0; i < steps; i++) {
				e.delta = new Vector2(dx / steps, dy / steps);
				e.position += e.delta;
				Handler<IDragHandler>(go)?.OnDrag(e);
			}
			Handler<IEndDragHandler>(go)?.OnEndDrag(e);
		}
	}

	/// <summary>Instantiate as the engine does it: a new object of each kind with the original's
	/// serialized fields copied, references inside the copied hierarchy pointed at the copies.</summary>
	public static class Cloner
	{
		public static Object Clone(Object original, Transform parent)
		{
			if (original is Component comp) {
				var go = (GameObject)Clone(comp.gameObject, parent);
				int index = comp.gameObject.components.IndexOf(comp);
				return go.components[index];
			}
			if (!(original is GameObject source)) {
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var same = new Dictionary<Object, Object>();
				CopyFields(original, copy, same);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			var root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map.ToList()) {
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			}
			root.transform._parent = parent;
			if (parent != null) parent._children.Add(root.transform);
			if (root.activeInHierarchy) {
				foreach (var t in Engine.Subtree(root.transform)) {
					if (!t.gameObject.activeInHierarchy) continue;
					foreach (var c in t.gameObject.components.ToList()) Engine.Awaken(c);
				}
			}
			return root;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go._activeSelf = source.activeSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (var c in source.components) {
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform._children) {
				var childCopy = CloneTree(child.gameObject, map);
				childCopy.transform._parent = go.transform;
				go.transform._children.Add(childCopy.transform);
			}
			return go;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			// Base classes first, as the engine lays out a component's fields.
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			foreach (var t in chain) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!IsSerializable(f.FieldType)) continue;
					yield return f;
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType) return false;
			return t.Namespace == "UnityEngine" && t.IsValueType || t.IsSerializable;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value) {
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _:
					return value;
				case Array a: {
					var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
					return copy;
				}
				case IList list: {
					var copy = (IList)Activator.CreateInstance(list.GetType());
					foreach (var item in list) copy.Add(CopyValue(item, map));
					return copy;
				}
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || type.Namespace == "UnityEngine" && type.IsValueType) return value;
			var obj = Activator.CreateInstance(type, true);
			CopyFields(value, obj, map);
			return obj;
		}
	}
}
