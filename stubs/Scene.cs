// Stand-in for a scene file (not the editor): builds objects the way a scene holds them. Every
// null serialized field of a Component or GameObject type becomes a child named after the field
// carrying that component, recursively; a field named ...Prefab gets an object under an inactive
// asset root instead, as a prefab asset lives outside the scene. Sprite fields get a blank sprite.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
	public static class Scene
	{
		/// <summary>Sizes of the component arrays the code indexes, keyed "Type.field".</summary>
		public static readonly Dictionary<string, int> arraySizes = new Dictionary<string, int>();

		static GameObject assets;

		/// <summary>The inactive root that holds prefab assets; assets never wake.</summary>
		public static Transform Assets {
			get {
				if (assets == null) {
					assets = new GameObject("assets");
					assets.SetActive(false);
				}
				return assets.transform;
			}
		}

		public static Component Create(Type type, string name, Transform parent)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
		}

		public static T Create<T>(string name, Transform parent) where T : Component
		{
			var c = (T)Create(typeof(T), name, parent);
			Fill(c);
			return c;
		}

		public static void Fill(Component c) { Fill(c, new List<Type> { c.GetType() }); }

		static void Fill(Component c, List<Type> path)
		{
			foreach (var f in Cloner.SerializedFields(c.GetType())) {
				var type = f.FieldType;
				if (f.GetValue(c) is UnityEngine.Object o && o != null) continue;
				var parent = f.Name.EndsWith("Prefab") ? Assets : c.transform;
				if (type == typeof(GameObject)) {
					f.SetValue(c, new GameObject(f.Name));
					((GameObject)f.GetValue(c)).transform.SetParent(parent, false);
				} else if (type == typeof(Sprite)) {
					f.SetValue(c, new Sprite { name = f.Name });
				} else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !path.Contains(type)) {
					f.SetValue(c, Make(type, f.Name, parent, path));
				} else if (type.IsArray && arraySizes.TryGetValue(c.GetType().Name + "." + f.Name, out int n)) {
					var array = Array.CreateInstance(type.GetElementType(), n);
					for (int i = 0; i < n; i++) array.SetValue(Make(type.GetElementType(), f.Name + i, parent, path), i);
					f.SetValue(c, array);
				}
			}
		}

		static Component Make(Type type, string name, Transform parent, List<Type> path)
		{
			var made = Create(type, name, parent);
			Fill(made, path.Append(type).ToList());
			return made;
		}
	}
}
