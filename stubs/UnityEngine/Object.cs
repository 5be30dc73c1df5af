// Stand-in for UnityEngine's object model (engine not shipped): Object, GameObject, components, Transform hierarchy, MonoBehaviour lifecycle and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		internal void NewId() { id = ++lastId; }
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		// as in Unity: a destroyed object equals null
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && Dead(this); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original)
		{
			if (Dead(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.NewId();
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = go.CloneTree(map, null);
			clone.name = go.name + "(Clone)";
			foreach (Object o in map.Values) if (o is Component c) c.RemapFields(map);
			clone.Awaken();
			return map[original];
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}

		// Destroy acts at once: the object turns false and OnDestroy runs.
		public static void Destroy(Object obj)
		{
			// Unity instead only marks the object here and destroys it after the current Update
			// loop, so in Unity it still tests true and OnDestroy has not run until then.
			if (Dead(obj)) return;
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c) { c.go?.components.Remove(c); c.Kill(); }
			else obj.destroyed = true;
		}
		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in GameObject.scene)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();  // live scene objects, creation order
		internal static bool buildingPrefab;                               // set while Resources builds a prefab
		internal List<Component> components = new List<Component>();
		internal bool inScene;
		bool self = true;

		public GameObject(string name) : this(name, true) { }
		GameObject(string name, bool withTransform)
		{
			this.name = name;
			inScene = !buildingPrefab;
			if (inScene) scene.Add(this);
			if (withTransform) Attach(new Transform());
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeInHierarchy
		{
			get { Transform p = transform.parent; return self && !destroyed && ((object)p == null || p.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } }
		public void SetActive(bool value)
		{
			// Only the flag changes and Awake may run; unlike Unity, no OnEnable or OnDisable is
			// called on the object's behaviours.
			self = value;
			if (value) Awaken();
		}
		public void SetActiveRecursively(bool state)
		{
			self = state;
			foreach (Transform c in transform.children.ToArray()) c.gameObject.SetActiveRecursively(state);
			if (state) Awaken();
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (inScene && activeInHierarchy) c.DoAwake();
			return c;
		}
		void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (inScene && c is MonoBehaviour mb) MonoBehaviour.live.Add(mb);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		// Calls methodName with value (or with no argument) on every behaviour of this object that has it.
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = MonoBehaviour.FindMethod(c.GetType(), methodName, 1) ?? MonoBehaviour.FindMethod(c.GetType(), methodName, 0);
				// A message that no behaviour handles is silently dropped in this stub, whereas
				// Unity's SendMessage logs an error for a missing receiver by default.
				if (m != null) MonoBehaviour.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
		}

		// Awake on every not-yet-awoken behaviour of this active tree, once all of its components exist.
		internal void Awaken()
		{
			if (!inScene || !activeInHierarchy) return;
			foreach (Component c in components.ToArray()) if (!c.destroyed) c.DoAwake();
			foreach (Transform t in transform.children.ToArray()) t.gameObject.Awaken();
		}

		internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
		{
			var clone = new GameObject(name, false);
			clone.self = self;
			map[this] = clone;
			foreach (Component c in components)
			{
				if (c.destroyed) continue;
				Component copy = c.Clone();
				clone.Attach(copy);
				map[c] = copy;
			}
			Transform t = clone.transform;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (Transform child in transform.children) child.gameObject.CloneTree(map, t);
			return clone;
		}

		internal void DestroyTree()
		{
			if (destroyed) return;
			Transform t = transform;
			foreach (Transform c in t.children.ToArray()) c.gameObject.DestroyTree();
			if ((object)t.parentT != null) t.parentT.children.Remove(t);
			scene.Remove(this);
			foreach (Component c in components.ToArray()) c.Kill();
			destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public AudioSource audio { get { return go.audio; } }
		public Camera camera { get { return go.camera; } }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }

		internal virtual void DoAwake() { }
		internal virtual void Kill() { destroyed = true; }
		internal virtual Component Clone()
		{
			var c = (Component)MemberwiseClone();
			c.NewId();
			return c;
		}
		// references into the cloned tree point at the clones, as Unity's Instantiate does
		internal void RemapFields(Dictionary<Object, Object> map)
		{
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.DeclaringType.Assembly == typeof(Component).Assembly) continue;
					object v = f.GetValue(this);
					if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(this, n);
					else if (v is Object[] arr)
						for (int i = 0; i < arr.Length; i++) if ((object)arr[i] != null && map.TryGetValue(arr[i], out n)) arr[i] = n;
				}
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// In this stub this is a plain field, so switching it calls no OnEnable or OnDisable; in
		/// Unity, enabled is a property whose setter calls them.
		/// </summary>
		public bool enabled = true;
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return (object)parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 position
		{
			get { return (object)parentT == null ? lp : parentT.localToWorldMatrix.MultiplyPoint3x4(lp); }
			set { lp = (object)parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return (object)parentT == null ? lr : parentT.rotation * lr; }
			set { lr = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 lossyScale { get { return (object)parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

		// setting the parent keeps the world position, rotation and scale
		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, s = lossyScale;
			Quaternion rot = rotation;
			if ((object)parentT != null) parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null) p.children.Add(this);
			if (!worldPositionStays) return;
			position = pos; rotation = rot;
			Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(ps.x == 0 ? s.x : s.x / ps.x, ps.y == 0 ? s.y : s.y / ps.y, ps.z == 0 ? s.z : s.z / ps.z);
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// a child by name, or a path "a/b" of child names
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle); }

		internal override Component Clone()
		{
			var t = (Transform)base.Clone();
			t.parentT = null;
			t.children = new List<Transform>();
			return t;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Func<bool> waiting;  // resume when it answers true
		internal Coroutine waitOn;    // or when that one ends
		internal bool done;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) { return r != null; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal static List<MonoBehaviour> live = new List<MonoBehaviour>();   // scene behaviours, creation order
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal bool awoken, started;

		public bool useGUILayout = true;

		// a method of that name and parameter count, any visibility, declared here or in a base class
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(flags))
					if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
			return methods[key] = m;
		}
		// as Unity does, an exception in a script is logged and the frame goes on
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); return null; }
		}
		internal void Callback(string callback)
		{
			MethodInfo m = FindMethod(GetType(), callback, 0);
			if (m == null) return;
			if (Call(this, m, null) is IEnumerator e) StartCoroutine(e);
		}

		internal override void DoAwake()
		{
			if (awoken) return;
			awoken = true;
			Callback("Awake");
		}
		internal override void Kill()
		{
			if (destroyed) return;
			live.Remove(this);
			foreach (Coroutine c in coroutines.FindAll(c => c.owner == this)) c.done = true;
			coroutines.RemoveAll(c => c.owner == this);
			if (awoken && go != null && go.inScene) Callback("OnDestroy");
			destroyed = true;
		}
		// a fresh instance (its own private state, as Unity builds it) with the settings copied:
		// values, strings, engine objects and arrays
		internal override Component Clone()
		{
			var c = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					object v = f.GetValue(this);
					// This copies every value, string, engine-object and array field, private ones
					// too, and leaves other reference fields such as lists as the constructor set
					// them; Unity's Instantiate copies only serialized fields, which include
					// serializable lists.
					if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, v);
					else if (v is Array a) f.SetValue(c, a.Clone());
				}
			c.enabled = enabled;
			c.useGUILayout = useGUILayout;
			return c;
		}
		internal bool Runs { get { return !destroyed && enabled && go != null && go.inScene && go.activeInHierarchy; } }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName, 1) ?? FindMethod(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
			return e == null ? null : Begin(e, methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.FindAll(c => c.owner == this && c.methodName == methodName)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		// runs at once up to the first yield, as Unity does
		Coroutine Begin(IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = this, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		// advances a coroutine until it yields something to wait for, or ends
		internal static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); }
				if (!more)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) Finish(c);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) { float until = Time.time + w.seconds; c.waiting = () => Time.time >= until; }
				else if (y is WWW www) c.waiting = () => www.isDone;
				else if (y is Coroutine other) { if (!other.done) c.waitOn = other; }
				else { int frame = Time.frameCount; c.waiting = () => Time.frameCount > frame; }
				return;
			}
		}

		// a coroutine waiting on this one goes on in the same frame
		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			foreach (Coroutine w in coroutines.FindAll(w => w.waitOn == c)) { w.waitOn = null; Step(w); }
		}

		internal static void StepAll()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (c.waitOn != null || (c.waiting != null && !c.waiting())) continue;
				c.waiting = null;
				Step(c);
			}
		}
	}
}
