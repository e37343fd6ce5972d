// Stand-in for the Unity engine (UnityEngine): objects, components, the hierarchy, the lifecycle
// messages, scenes and the frame loop. Nothing is drawn; the host builds scenes in code and steps
// frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed, dying;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		// a destroyed object equals null and tests false, as in Unity
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static void Destroy(Object o) { if (o) { o.dying = true; Host.dying.Add(o); } }
		public static T Instantiate<T>(T original) where T : Object { return (T)Host.instantiate(original); }
		public static Object FindObjectOfType(Type type) { return Host.find(type); }
		public static T FindObjectOfType<T>() where T : Object { return (T)Host.find(typeof(T)); }
		public static void DontDestroyOnLoad(Object o)
		{
			// Here a child carries its whole root into the persistent scene, where Unity applies
			// DontDestroyOnLoad only to root objects and warns for others.
			Transform t = o is GameObject g ? g.transform : ((Component)o).transform;
			while (t.parent) t = t.parent;
			t.go.ownScene = Host.persistent;
		}
	}

	public sealed class GameObject : Object
	{
		internal string ownScene;	// roots only: children are in their root's scene
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			ownScene = Host.activeScene;
			Host.attach(this, Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			foreach (Type t in types)
				if (t != typeof(RectTransform)) AddComponent(t);
		}
		internal GameObject(string name, string scene) { this.name = name; ownScene = scene; }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string scene { get { return transform.parent ? transform.parent.go.scene : ownScene; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (!transform.parent || transform.parent.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (destroyed) return;
			active = value;
			Host.sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				// UI objects swap their Transform for a RectTransform
				if (transform is RectTransform r) return r;
				RectTransform rt = new RectTransform();
				Transform old = transform;
				rt.go = this;
				components[0] = rt;
				Host.components[Host.components.IndexOf(old)] = rt;
				if (old.parent) { int i = old.parent.children.IndexOf(old); old.parent.children[i] = rt; rt.parentT = old.parent; }
				foreach (Transform c in old.children) { c.parentT = rt; rt.children.Add(c); }
				return rt;
			}
			Component comp = (Component)Activator.CreateInstance(type, true);
			Host.attach(this, comp);
			Host.sync(this);
			return comp;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		/// <summary>
		/// A message that no component answers is ignored here, where Unity's SendMessage by
		/// default logs an error when nothing receives it.
		/// </summary>
		public void SendMessage(string method) { foreach (Component c in components.ToArray()) Host.message(c, method); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, started, enabledNow;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>()
		{
			// Here a component on an inactive object can be returned, where Unity's
			// GetComponentInChildren only returns one found on an active object.
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		// depth first, the object itself first; inactive ones included
		public T[] GetComponentsInChildren<T>()
		{
			// Unity's GetComponentsInChildren with no argument leaves out inactive objects; this
			// stub does not.
			List<T> found = new List<T>();
			collect(transform, found);
			return found.ToArray();
		}
		static void collect<T>(Transform t, List<T> found)
		{
			foreach (Component c in t.go.components)
				if (c is T match && !c.destroyed) found.Add(match);
			foreach (Transform child in t.children) collect(child, found);
		}
		public void SendMessage(string method) { go.SendMessage(method); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; Host.sync(go); } }
		public bool isActiveAndEnabled { get { return isEnabled && go.activeInHierarchy; } }
	}

	public class Coroutine { }

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// runs to its first yield now; any yielded value waits one frame
			if (routine.MoveNext()) Host.coroutines.Add(new Host.Routine { owner = this, body = routine, frame = Host.frame });
			return new Coroutine();
		}
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		Vector3 euler;

		// Unity reads angles back within 0..360
		public Vector3 eulerAngles
		{
			get { return euler; }
			set { euler = new Vector3(wrap(value.x), wrap(value.y), wrap(value.z)); }
		}
		static float wrap(float a) { return ((a % 360f) + 360f) % 360f; }

		public Vector3 lossyScale { get { return parentT ? Vector3.Scale(parentT.lossyScale, localScale) : localScale; } }
		public Vector3 position
		{
			// Rotation is ignored here; Unity also turns the local position by the parents'
			// rotations.
			get { return parentT ? parentT.position + Vector3.Scale(parentT.lossyScale, localPosition) : localPosition; }
			set { localPosition = parentT ? Vector3.Scale(value - parentT.position, Vector3.Inverse(parentT.lossyScale)) : value; }
		}

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// Here worldPositionStays is ignored: the local position is kept, so the world position
		/// moves with the new parent, where Unity by default adjusts the local values to keep the
		/// world position.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (!newParent && parentT) go.ownScene = parentT.go.scene;
			if (parentT) parentT.children.Remove(this);
			parentT = newParent;
			if (newParent) newParent.children.Add(this);
			Host.sync(go);
		}
		public void SetSiblingIndex(int index)
		{
			if (!parentT) return;
			parentT.children.Remove(this);
			parentT.children.Insert(Math.Min(index, parentT.children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public enum Edge { Left, Right, Top, Bottom }

		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta;

		// no layout engine: the anchored position is the local position
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		/// <summary>
		/// Anchors play no part here: the size is sizeDelta, which in Unity equals the size only
		/// when both anchors coincide.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			// Only the size is set here; Unity also moves the anchors to that edge and places the
			// rect at the inset.
			SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			Vector3 p = position, s = lossyScale;
			corners[0] = p + new Vector3(r.xMin * s.x, r.yMin * s.y);
			corners[1] = p + new Vector3(r.xMin * s.x, r.yMax * s.y);
			corners[2] = p + new Vector3(r.xMax * s.x, r.yMax * s.y);
			corners[3] = p + new Vector3(r.xMax * s.x, r.yMin * s.y);
		}
	}

	// The host's side of the engine: scenes, frames, keys, and what the game showed or asked for.
	public static class Host
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator body; public int frame; }

		internal const string persistent = "DontDestroyOnLoad";
		internal static string activeScene;
		internal static bool building;
		internal static int frame;
		internal static List<Component> components = new List<Component>();
		internal static List<Object> dying = new List<Object>();
		internal static List<Routine> coroutines = new List<Routine>();
		internal static List<Action> nextFrame = new List<Action>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static event Action resetting;
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		public static bool echo = true;
		public static bool quit;
		public static List<string> log = new List<string>();
		public static List<string> urls = new List<string>();
		public static List<string> labels = new List<string>();

		public static void register(string scene, Action build) { builders[scene] = build; }
		public static void press(KeyCode key) { keysDown.Add(key); }

		// every live object of the loaded scenes (DontDestroyOnLoad included), roots in creation order
		public static List<GameObject> roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Component c in components)
				if (c is Transform t && !t.parentT && !c.destroyed && t.go.scene != null) list.Add(t.go);
			return list;
		}

		// turns a built object into a prefab: outside the scene, no lifecycle, not found
		public static GameObject prefab(GameObject go) { go.transform.SetParent(null); go.ownScene = null; return go; }

		public static void step(float dt = 1f / 60f)
		{
			frame++;
			foreach (KeyValuePair<string, bool> load in loads.ToArray()) loadNow(load.Key, load.Value);
			loads.Clear();
			Time.deltaTime = dt;
			Time.time += dt;
			Time.unscaledTime += dt;
			List<Component> now = new List<Component>(components);
			foreach (Component c in now)
				if (live(c) && !c.started) { c.started = true; message(c, "Start"); }
			foreach (Component c in now)
				if (live(c) && c.started) message(c, "Update");
			foreach (Action a in nextFrame.ToArray()) { nextFrame.Remove(a); a(); }
			foreach (Routine r in coroutines.ToArray())
			{
				if (r.frame == frame) continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy || !r.body.MoveNext()) coroutines.Remove(r);
			}
			DG.Tweening.DOTween.update(dt);
			labels.Clear();
			foreach (Component c in new List<Component>(components))
				if (live(c) && c.started) message(c, "OnGUI");
			foreach (Object o in dying.ToArray()) destroyNow(o);
			dying.Clear();
			keysDown.Clear();
		}
		public static void run(float seconds) { for (float t = 0; t < seconds - 0.0001f; t += 1f / 60f) step(); }

		// back to an empty engine: no objects, prefs, tweens or outside state
		public static void reset()
		{
			foreach (Component c in components.ToArray()) if (c is Transform t && !t.parentT) destroyNow(t.go);
			components.Clear(); dying.Clear(); coroutines.Clear(); nextFrame.Clear(); loads.Clear(); keysDown.Clear();
			log.Clear(); urls.Clear(); labels.Clear();
			quit = false;
			activeScene = null;
			Time.time = Time.unscaledTime = 0;
			PlayerPrefs.DeleteAll();
			resetting?.Invoke();
		}

		internal static void loadLater(string scene, bool additive) { loads.Add(new KeyValuePair<string, bool>(scene, additive)); }
		static void loadNow(string scene, bool additive)
		{
			if (!additive)
				foreach (GameObject root in roots())
					if (root.scene != persistent) destroyNow(root);
			activeScene = scene;
			int first = components.Count;
			building = true;
			builders[scene]();
			building = false;
			// objects built with the scene wake after the build, in creation order
			foreach (Component c in components.GetRange(first, components.Count - first))
				if (!c.destroyed) sync(c);
		}

		internal static void attach(GameObject go, Component c)
		{
			c.go = go;
			go.components.Add(c);
			components.Add(c);
		}

		static bool live(Component c)
		{
			return c is MonoBehaviour b && !c.destroyed && c.awoken && b.enabled && c.go.activeInHierarchy && c.go.scene != null;
		}

		internal static void sync(GameObject go)
		{
			if (building || go.destroyed || go.scene == null) return;
			foreach (Component c in go.components.ToArray()) sync(c);
			foreach (Transform child in go.transform.children.ToArray()) sync(child.go);
		}
		static void sync(Component c)
		{
			if (c.destroyed || c.go.scene == null) return;
			bool on = c.go.activeInHierarchy;
			if (on && !c.awoken) { c.awoken = true; message(c, "Awake"); }
			bool enable = on && !c.destroyed && (!(c is Behaviour b) || b.enabled);
			if (enable && !c.enabledNow) { c.enabledNow = true; message(c, "OnEnable"); }
			else if (!enable && c.enabledNow) { c.enabledNow = false; message(c, "OnDisable"); }
		}

		internal static void message(Component c, string name)
		{
			Type type = c.GetType();
			if (!messages.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
				messages[type] = methods = new Dictionary<string, MethodInfo>();
			if (!methods.TryGetValue(name, out MethodInfo m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[name] = m;
			}
			if (m == null) return;
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		static void destroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is Component comp && !(o is Transform))
			{
				if (comp.enabledNow) { comp.enabledNow = false; message(comp, "OnDisable"); }
				comp.destroyed = true;
				comp.go.components.Remove(comp);
				components.Remove(comp);
				return;
			}
			GameObject go = o is GameObject g ? g : ((Component)o).go;
			foreach (Transform child in go.transform.children.ToArray()) destroyNow(child.go);
			foreach (Component c in go.components.ToArray())
			{
				if (c.enabledNow) { c.enabledNow = false; message(c, "OnDisable"); }
				c.destroyed = true;
				components.Remove(c);
			}
			if (go.transform.parentT) go.transform.parentT.children.Remove(go.transform);
			go.destroyed = true;
		}

		internal static Object find(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed && !c.dying && !c.go.dying && c.go.scene != null && c.go.activeInHierarchy) return c;
			return null;
		}

		// deep copy of a hierarchy; references inside it point at the copies, events start empty
		internal static Object instantiate(Object original)
		{
			GameObject source = original is GameObject g ? g : ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) copyFields(pair.Key, pair.Value, map);
			sync(copy);
			return map[original];
		}
		static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, activeScene) { active = source.active, layer = source.layer };
			map[source] = copy;
			foreach (Component c in source.components)
			{
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				attach(copy, cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform childCopy = cloneTree(child.go, map).transform;
				childCopy.go.ownScene = null;
				childCopy.parentT = copy.transform;
				copy.transform.children.Add(childCopy);
			}
			return copy;
		}
		static void copyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(to, copyValue(f.GetValue(from), map));
		}
		static object copyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
			if (v is RectOffset r) return new RectOffset(r.left, r.right, r.top, r.bottom);
			if (v is Array a)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(copyValue(a.GetValue(i), map), i);
				return copy;
			}
			// Lists and other reference values are shared with the original, where Unity gives the
			// copy its own serialized lists.
			return v;
		}
	}
}
