// Stand-in for the Unity engine (UnityEngine): camera, plain physics, light, sound and textures. No
// rendering: box colliders are axis-aligned and centred on their transform, bodies fall by their
// velocity, and an AudioSource prints what it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>A perspective camera of 60 degrees over the whole screen.</summary>
	public class Camera : MonoBehaviour {
		static readonly float tanHalf = MathF.Tan(MathF.PI / 6);

		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject o in Host.objects) if (o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() is Camera c) return c;
				return null;
			}
		}

		public Ray ScreenPointToRay (Vector3 position) {
			Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * tanHalf * Screen.width / Screen.height, (position.y / Screen.height * 2 - 1) * tanHalf, 1);
			return new Ray(transform.position, transform.rotation * local.normalized);
		}

		/// <summary>For the host: the screen point of a world position, z being its depth.</summary>
		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / local.z / (tanHalf * Screen.width / Screen.height) + 1) / 2 * Screen.width, (local.y / local.z / tanHalf + 1) / 2 * Screen.height, local.z);
		}
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);

		internal bool Hit (Ray ray, out float distance) {
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float from = ray.origin[i] - transform.position[i], d = ray.direction[i], half = size[i] / 2;
				if (Math.Abs(d) < 1e-6f) {
					if (Math.Abs(from) > half) near = float.MaxValue;
					continue;
				}
				float t1 = (-half - from) / d, t2 = (half - from) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}

		internal bool Overlaps (BoxCollider other) {
			for (int i = 0; i < 3; i++)
				if (Math.Abs(transform.position[i] - other.transform.position[i]) >= (size[i] + other.size[i]) / 2) return false;
			return true;
		}
	}

	public class Collision {}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		internal List<Collider> touching;
	}

	public static class Physics {
		static Collider pressed;

		/// <summary>The nearest active box collider on the ray.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (BoxCollider box in Boxes())
				if (box.Hit(ray, out float distance) && distance < best) {
					best = distance;
					hitInfo.collider = box;
				}
			return hitInfo.collider != null;
		}

		static List<BoxCollider> Boxes () {
			List<BoxCollider> boxes = new List<BoxCollider>();
			foreach (GameObject o in Host.objects) if (o.activeInHierarchy) foreach (Component c in o.components) if (c is BoxCollider box) boxes.Add(box);
			return boxes;
		}

		/// <summary>
		/// Bodies fall, a first contact of two solid boxes sends OnCollisionEnter to both, and a
		/// mouse-up over the collider that the press hit sends OnMouseUpAsButton.
		/// </summary>
		internal static void Step () {
			foreach (GameObject o in Host.objects.ToArray()) {
				Rigidbody body = o.GetComponent<Rigidbody>();
				if (body == null || !body.live) continue;
				body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
				o.transform.position += body.velocity * Time.deltaTime;
				BoxCollider own = o.GetComponent<BoxCollider>();
				if (own == null) continue;
				body.touching = body.touching ?? new List<Collider>();
				foreach (BoxCollider other in Boxes()) {
					bool touch = other != own && !own.isTrigger && !other.isTrigger && own.Overlaps(other);
					if (touch && !body.touching.Contains(other)) {
						body.touching.Add(other);
						Host.SendAll(o, "OnCollisionEnter", new Collision());
						Host.SendAll(other.gameObject, "OnCollisionEnter", new Collision());
					}
					else if (!touch) body.touching.Remove(other);
				}
			}
			Camera camera = Camera.main;
			if (camera == null || !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0)) return;
			Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit);
			if (Input.GetMouseButtonDown(0)) pressed = hit.collider;
			else if (hit.collider != null && hit.collider == pressed) Host.SendAll(hit.collider.gameObject, "OnMouseUpAsButton");
		}
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Component {
		public LightShadows shadows;
	}

	public class AudioClip : Object {}

	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1;
		public void Play () { Console.WriteLine("[music] " + clip.name + ", volume " + volume); }
		public void Stop () { Console.WriteLine("[music] stopped"); }
		public void PlayOneShot (AudioClip clip) { Console.WriteLine("[sound] " + clip.name + ", volume " + volume); }
	}

	public enum TextureFormat { RGB24 }

	/// <summary>Nothing is rendered, so the pixels read are blank.</summary>
	public class Texture2D : Object {
		public int width, height;
		public Texture2D (int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}
		public void ReadPixels (Rect source, int destX, int destY) {}
		public void Apply () {}
	}
}

namespace UnityEngine.UI {}
