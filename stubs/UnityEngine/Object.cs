// Stand-in for the Unity engine (UnityEngine), which can't run here: objects, components and the
// transform, with only the members these scripts call. Host.cs runs them as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator == (Object a, Object b) {
			bool aNull = (object) a == null || a.destroyed, bNull = (object) b == null || b.destroyed;
			return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override bool Equals (object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode () { return base.GetHashCode(); }

		/// <summary>Destroys the object at the end of the frame, or t seconds later.</summary>
		public static void Destroy (Object obj, float t = 0) { Host.destroys.Add((obj, Time.time + t)); }
		public static void DontDestroyOnLoad (Object obj) { ((obj as Component)?.gameObject ?? (GameObject) obj).kept = true; }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be the original here, so a component throws
			// InvalidCastException, unlike Unity, which clones the component's whole object and
			// returns the copied component.
			GameObject copy = ((GameObject) original).Clone();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Activate(copy);
			return copy;
		}
		internal virtual void Kill () { destroyed = true; }
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool kept, active = true;
		public Transform transform { get; }
		public string tag = "Untagged";
		public int layer;

		public GameObject (string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Host.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { active = value; Host.Activate(this); }
		public T GetComponent<T> () {
			// A destroyed object throws InvalidOperationException here, where Unity throws its
			// MissingReferenceException.
			if (destroyed) throw new InvalidOperationException("The object of type GameObject has been destroyed: " + name);
			foreach (Component c in components) if (c is T found) return found;
			return default(T);
		}
		public T AddComponent<T> () where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			Host.Activate(this);
			return c;
		}
		public void SendMessage (string methodName) { Host.SendAll(this, methodName); }

		internal bool IsUnder (GameObject o) {
			for (Transform t = transform; t != null; t = t.parent) if (ReferenceEquals(t.gameObject, o)) return true;
			return false;
		}
		internal GameObject Root () { return transform.parent == null ? this : transform.parent.gameObject.Root(); }
		internal GameObject Clone () {
			// Children are not copied, unlike Unity, whose Instantiate copies the whole hierarchy;
			// the copy starts as a new root with a fresh transform.
			GameObject copy = new GameObject(name + "(Clone)") { tag = tag, layer = layer };
			foreach (Component c in components) {
				Component k = c.Copy();
				k.gameObject = copy;
				k.awoken = k.live = k.started = false;
				copy.components.Add(k);
			}
			return copy;
		}
		internal override void Kill () {
			foreach (GameObject o in Host.objects.ToArray()) if (o.IsUnder(this)) {
				o.destroyed = true;
				Host.objects.Remove(o);
				foreach (Component c in o.components) c.destroyed = true;
			}
		}
	}

	public class Component : Object {
		internal bool awoken, live, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
		public Component GetComponent (string type) { return gameObject.components.Find(c => c.GetType().Name == type); }
		internal Component Copy () { return (Component) MemberwiseClone(); }
		internal override void Kill () {
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine (IEnumerator routine) { Host.Run(this, routine); }
	}

	/// <summary>Position and rotation, local to the parent; the host sets parent while it builds a scene.</summary>
	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}
		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}
		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}
	}

	public class HideInInspector : Attribute {}
}
