// Stand-in for the Unity engine (not Unity itself): the host's side. It keeps the objects, runs the
// frame loop and the scripts' messages, copies objects for Instantiate, loads the scenes the start
// registers, and takes the host's keys, mouse and pointer.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Engine
	{
		private class PendingInvoke
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static long nextOrder;
		private static bool loading;
		private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		private static readonly List<Object> toDestroy = new List<Object>();
		private static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		private static int? pendingLoad;
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static int loadedScene;

		/// <summary>Folder of the saved data (PlayerPrefs).</summary>
		public static string SaveFolder = "save";
		/// <summary>Where Debug.Log and script errors go, one line each.</summary>
		public static Action<string> LogHandler = Console.WriteLine;
		public static bool QuitRequested;
		public static readonly List<string> OpenedUrls = new List<string>();

		// ---- Host API ----

		public static void RegisterScene(int index, Action build)
		{
			scenes[index] = build;
		}

		/// <summary>Drops every object, then builds the registered scene and wakes its scripts.</summary>
		public static void LoadScene(int index)
		{
			UnloadAll();
			loading = true;
			try
			{
				scenes[index]();
			}
			finally
			{
				loading = false;
			}
			loadedScene = index;
			foreach (MonoBehaviour mb in Scripts())
				Refresh(mb);
		}

		/// <summary>A new, empty world: no objects or scenes, time 0, no keys held.</summary>
		public static void Reset()
		{
			UnloadAll();
			scenes.Clear();
			Time.Reset();
			Input.Clear();
			pendingLoad = null;
			QuitRequested = false;
			OpenedUrls.Clear();
			Cursor.visible = true;
			loadedScene = 0;
		}

		public static void PressKey(KeyCode key)
		{
			Input.pending.Add(new KeyValuePair<KeyCode, bool>(key, true));
		}

		public static void ReleaseKey(KeyCode key)
		{
			Input.pending.Add(new KeyValuePair<KeyCode, bool>(key, false));
		}

		public static Vector3 MousePosition
		{
			get { return Input.mousePosition; }
			set { Input.mousePosition = value; }
		}

		public static void PointerEnter(GameObject target, Vector2 position)
		{
			foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>())
				Guard(() => handler.OnPointerEnter(new PointerEventData { position = position }));
		}

		public static void PointerExit(GameObject target, Vector2 position)
		{
			foreach (IPointerExitHandler handler in target.GetComponents<IPointerExitHandler>())
				Guard(() => handler.OnPointerExit(new PointerEventData { position = position }));
		}

		/// <summary>Keeps the object outside the scene, as a prefab to copy from.</summary>
		public static void MakePrefab(GameObject prefab)
		{
			prefab.isPrefab = true;
			prefab.transform.SetParent(null, false);
		}

		/// <summary>The scene's objects, active or not, in creation order.</summary>
		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects)
			{
				if (InScene(go))
					list.Add(go);
			}
			return list;
		}

		/// <summary>Runs a host call as the engine runs a script: an error is printed, not thrown.</summary>
		public static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		/// <summary>One frame: Start, FixedUpdate, physics, Update, LateUpdate, the due Invokes, then
		/// the destroys and a requested scene load. With timeScale 0 only Start, Update and LateUpdate
		/// run and time stands still. True when a requested scene was loaded at the end of it.</summary>
		public static bool Step()
		{
			Time.frames++;
			bool running = Time.timeScale > 0;
			if (running)
				Time.scaledTime += Math.Round(Time.fixedDeltaTime * Time.timeScale, 6);
			Input.BeginFrame();

			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour mb in scripts)
				Call(mb, null);
			if (running)
			{
				foreach (MonoBehaviour mb in scripts)
					Call(mb, "FixedUpdate");
				Guard(Physics2D.Simulate);
			}
			foreach (MonoBehaviour mb in scripts)
				Call(mb, "Update");
			foreach (MonoBehaviour mb in scripts)
				Call(mb, "LateUpdate");
			RunInvokes();
			FlushDestroys();
			if (!pendingLoad.HasValue)
				return false;
			int index = pendingLoad.Value;
			pendingLoad = null;
			if (!scenes.ContainsKey(index))
			{
				Log("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			LoadScene(index);
			return true;
		}

		// ---- Inside the engine ----

		internal static void Log(string line)
		{
			LogHandler(line);
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Log(e.GetType().Name + ": " + e.Message);
			if (e.StackTrace != null)
			{
				string[] lines = e.StackTrace.Split('\n');
				Log(lines[0].TrimEnd());
			}
		}

		internal static void Register(GameObject go)
		{
			go.order = nextOrder++;
			objects.Add(go);
		}

		private static bool InScene(GameObject go)
		{
			if (go.destroyed)
				return false;
			Transform root = go.tr;
			while (root.parentTransform != null)
				root = root.parentTransform;
			return !root.go.isPrefab;
		}

		private static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour mb)
						list.Add(mb);
				}
			}
			return list;
		}

		internal static IEnumerable<Component> ActiveComponents(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
						yield return c;
				}
			}
		}

		internal static IEnumerable<Collider2D> ActiveColliders()
		{
			foreach (Component c in ActiveComponents(typeof(Collider2D)))
			{
				Collider2D col = (Collider2D)c;
				if (col.enabled)
					yield return col;
			}
		}

		// Start (when message is null and the script has not started) or the named message, for a script
		// that is active and enabled; Start always comes before its first other message.
		private static void Call(MonoBehaviour mb, string message)
		{
			if (mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy || !InScene(mb.go))
				return;
			if (!mb.started)
			{
				mb.started = true;
				Send(mb, "Start");
			}
			if (message != null)
				Send(mb, message);
		}

		internal static void SendTrigger(Collider2D self, Collider2D other)
		{
			foreach (Component c in self.go.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed)
					Send(mb, "OnTriggerStay2D", other);
			}
		}

		// Messages are found by name on the script's own type, whatever their access.
		private static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (methods.TryGetValue(key, out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			methods[key] = found;
			return found;
		}

		private static void Send(MonoBehaviour mb, string name, object argument = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, argument == null ? 0 : 1);
			if (m == null)
				return;
			try
			{
				m.Invoke(mb, argument == null ? null : new object[] { argument });
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
				Refresh(mb);
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (!InScene(go))
				return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
				Refresh(mb);
		}

		// Awake the first time the object is active, then OnEnable or OnDisable as the script turns
		// on or off.
		internal static void Refresh(MonoBehaviour mb)
		{
			if (loading || mb.destroyed || !InScene(mb.go))
				return;
			bool active = mb.go.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			bool on = active && mb.enabled;
			if (on && !mb.onEnableCalled)
			{
				mb.onEnableCalled = true;
				Send(mb, "OnEnable");
			}
			else if (!on && mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Send(mb, "OnDisable");
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add(new PendingInvoke { target = target, method = method, due = Time.scaledTime + delay });
		}

		// Invokes run on scaled time, in the order they fall due; an object that is switched off still
		// gets its Invoke, a destroyed one does not.
		private static void RunInvokes()
		{
			List<PendingInvoke> due = invokes.FindAll(i => IsDue(i.due));
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (PendingInvoke i in due)
			{
				invokes.Remove(i);
				if (!i.target.destroyed)
					Send(i.target, i.method);
			}
		}

		// Scaled time has reached the moment, give or take the rounding of the steps.
		private static bool IsDue(double moment)
		{
			return moment <= Time.scaledTime + 1e-6;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj == null)
				return;
			if (delay > 0)
				delayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.scaledTime + delay));
			else
				toDestroy.Add(obj);
		}

		private static void FlushDestroys()
		{
			for (int i = delayedDestroy.Count - 1; i >= 0; i--)
			{
				if (IsDue(delayedDestroy[i].Value))
				{
					toDestroy.Add(delayedDestroy[i].Key);
					delayedDestroy.RemoveAt(i);
				}
			}
			while (toDestroy.Count > 0)
			{
				Object obj = toDestroy[0];
				toDestroy.RemoveAt(0);
				Guard(() => DestroyNow(obj));
			}
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
					Retire(mb);
				if (go.tr.parentTransform != null)
					go.tr.parentTransform.children.Remove(go.tr);
				MarkDestroyed(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform)
					return;
				if (c is MonoBehaviour mb)
					Retire(mb);
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void Retire(MonoBehaviour mb)
		{
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Send(mb, "OnDisable");
			}
			if (mb.awoken)
				Send(mb, "OnDestroy");
		}

		private static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.tr.children)
				MarkDestroyed(child.go);
			Mark(go);
			objects.Remove(go);
		}

		// The object and its components now test as null.
		private static void Mark(GameObject go)
		{
			foreach (Component c in go.components)
				c.destroyed = true;
			go.destroyed = true;
		}

		private static void UnloadAll()
		{
			foreach (GameObject go in objects)
				Mark(go);
			objects.Clear();
			invokes.Clear();
			toDestroy.Clear();
			delayedDestroy.Clear();
		}

		internal static void RequestLoad(int index)
		{
			pendingLoad = index;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			}
			copy.name = source.name + "(Clone)";
			copy.tr.localPosition = position ?? source.tr.position;
			copy.tr.localRotation = rotation ?? source.tr.rotation;
			foreach (MonoBehaviour mb in copy.GetComponentsInChildren<MonoBehaviour>(true))
				Refresh(mb);
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, source.tr.GetType());
			copy.tag = source.tag;
			copy.layer = source.layer;
			if (!source.activeSelf)
				copy.SetActive(false);
			map[source] = copy;
			map[source.tr] = copy.tr;
			if (parent != null)
			{
				copy.tr.parentTransform = parent;
				parent.children.Add(copy.tr);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.go = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.tr.children)
				CloneTree(child.go, copy.tr, map);
			return copy;
		}

		// The engine's own components keep all their state; a script keeps what Unity would
		// serialise: its public fields.
		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly)
						continue;
					if (!engineType && !f.IsPublic)
						continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			if (value is Object)
				return map.TryGetValue(value, out object mapped) ? mapped : value;
			Type type = value.GetType();
			if (type.IsValueType || value is string)
				return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (object item in (System.Collections.IList)value)
					list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsSerializable && type.Assembly != typeof(Engine).Assembly && !(value is Delegate))
			{
				if (map.TryGetValue(value, out object done))
					return done;
				object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
