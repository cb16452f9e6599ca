// Stand-in for the game engine: objects, game objects, components and Instantiate/Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// A destroyed object reads as null, as in the engine.
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => (bool)a || (bool)b ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object o) { if (o) Host.destroyQueue.Add(o); }

		public static T FindObjectOfType<T>() where T : Object =>
			Host.components.OfType<T>().FirstOrDefault(c => c && (c as Component).gameObject.activeInHierarchy);

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, Quaternion.identity);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, (Vector3?)position, rotation);

		static T Instantiate<T>(T original, Vector3? position, Quaternion rotation) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map);
			copy.name = src.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.localPosition = position.Value;
				copy.transform.localRotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> p in map)
			{
				if (!(p.Key is Component from) || from is Transform)
					continue;
				// Only public fields are copied here; Unity copies every serialized field,
				// including private ones marked SerializeField, and skips public ones marked
				// NonSerialized.
				foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					f.SetValue(p.Value, Remap(f.GetValue(from), map));
				if (from is Renderer r)
					((Renderer)p.Value).material = new Material(r.material);
			}
			copy.Awaken();
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, src.transform is RectTransform, false);
			go.layer = src.layer;
			// Inactive while it is filled, so nothing in it wakes before its fields are copied.
			go.activeSelf = false;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components.Skip(1))
				map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true), false);
			foreach (Transform child in src.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			go.activeSelf = src.activeSelf;
			return go;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o && map.TryGetValue(o, out Object to))
				return to;
			if (v is Array a)
			{
				Array b = (Array)a.Clone();
				for (int i = 0; i < b.Length; i++)
					b.SetValue(Remap(b.GetValue(i), map), i);
				return b;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform => (Transform)components[0];
		public int layer;
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public GameObject gameObject => this;

		public GameObject(string name) : this(name, false, true) { }

		/// <summary>UI objects are made with typeof(RectTransform) and get it as their transform.</summary>
		public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
		{
			foreach (Type t in components.Where(t => t != typeof(RectTransform)))
				Attach((Component)Activator.CreateInstance(t, true), true);
		}

		internal GameObject(string name, bool rect, bool awaken)
		{
			this.name = name;
			Attach(rect ? new RectTransform() : new Transform(), awaken);
			Host.objects.Add(this);
		}

		internal Component Attach(Component c, bool awaken)
		{
			c.gameObject = this;
			components.Add(c);
			Host.components.Add(c);
			if (awaken && activeInHierarchy)
				Host.Awake(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new() => (T)Attach(new T(), true);

		public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (activeInHierarchy)
				Awaken();
		}

		internal void Awaken()
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in components.ToArray())
				Host.Awake(c);
			foreach (Transform t in transform.children.ToArray())
				t.gameObject.Awaken();
		}

		/// <summary>
		/// A name with '/' is compared whole here, while Unity reads it as a path down the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o && o.name == name && o.activeInHierarchy);
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}
}
