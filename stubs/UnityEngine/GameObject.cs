// Stand-in for the Unity engine (not Unity itself): the scene object with its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform tr;
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal long order;
		[NonSerialized] private bool activeFlag = true;

		/// <summary>
		/// Any string is taken as a tag in this stub, unlike Unity, which throws when a tag that is
		/// not defined is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, typeof(Transform))
		{
		}

		// A RectTransform among the types becomes the object's transform, as for UI objects.
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform))
		{
			foreach (Type t in components)
			{
				if (t != typeof(RectTransform) && t != typeof(Transform))
					AddComponent(t);
			}
		}

		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			tr = (Transform)Activator.CreateInstance(transformType);
			tr.go = this;
			this.components.Add(tr);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return tr; }
		}

		public bool activeSelf
		{
			get { return activeFlag; }
		}

		public bool activeInHierarchy
		{
			get { return activeFlag && (tr.parentTransform == null || tr.parentTransform.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value)
				return;
			activeFlag = value;
			Engine.ActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T t)
					return t;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T t)
					list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		// The object itself comes first; objects that are not active in the hierarchy are left out
		// unless includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
			{
				if (!c.destroyed && c is T t)
					list.Add(t);
			}
			foreach (Transform child in go.tr.children.ToArray())
				CollectInChildren(child.go, includeInactive, list);
		}

		/// <summary>
		/// Inactive objects are searched too in this stub, unlike Unity's GetComponentInParent,
		/// which by default skips components on inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parentTransform)
			{
				T found = t.go.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		// Finds an active scene object by name; a '/' path starts from a root object.
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = path.Substring(0, slash);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.tr.parentTransform == null && go.name == rootName && go.activeInHierarchy)
					{
						Transform found = go.tr.Find(path.Substring(slash + 1));
						if (found != null && found.go.activeInHierarchy)
							return found.go;
					}
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
					list.Add(go);
			}
			return list.ToArray();
		}
	}
}
