// Stand-in for the game engine: objects, components, physics, input and the frame loop that runs
// the scripts. The host (the example program) builds objects, registers levels and steps frames
// through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		[NonSerialized] internal bool destroyed;

		public static implicit operator bool (Object o) => o is not null && !o.destroyed;

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone (original, position, rotation);

		/// <summary>
		/// Only GameObjects are removed when their time comes; a component passed here is queued
		/// and then dropped, while Unity would remove that component.
		/// </summary>
		public static void Destroy (Object obj, float t = 0) { Engine.doomed.Add ((obj, Engine.time + t)); }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform;
		[NonSerialized] internal readonly List<Component> components = new ();
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name) {
			this.name = name;
			transform = (Transform)Add (new Transform ());
			Engine.scene.Add (this);
		}

		internal Component Add (Component component) {
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T AddComponent<T> () where T : Component, new() => (T)Add (new T ());
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public bool CompareTag (string tag) => this.tag == tag;
		public void SetActive (bool value) { activeSelf = value; }
		internal void Send (string message, object arg) {
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToList ())
				script.Send (message, arg);
		}

		internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// An undefined tag gives null here like any tag no object carries, whereas Unity throws
		/// for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) => Engine.scene.FirstOrDefault (g => g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	// Children keep their own position: they do not follow their parent.
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new (1, 1, 1);
		Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new ();

		/// <summary>
		/// Here localPosition is the world position even under a parent, unlike Unity, where it is
		/// relative to the parent.
		/// </summary>
		public Vector3 localPosition { get => position; set => position = value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler (value.x, value.y, value.z); }

		public Transform parent {
			get => parentTransform;
			set { parentTransform?.children.Remove (this); parentTransform = value; value?.children.Add (this); }
		}

		public void Translate (Vector3 translation) { position += rotation * translation; }
		public Vector3 TransformDirection (Vector3 direction) => rotation * direction;
		public Vector3 TransformPoint (Vector3 point) => position + rotation * Vector3.Scale (point, localScale);
		public void LookAt (Transform target) { rotation = Quaternion.LookRotation (target.position - position); }
	}

	public class MonoBehaviour : Component {
		static readonly Dictionary<(Type, string), MethodInfo> messages = new ();
		[NonSerialized] internal bool started;

		public void StartCoroutine (IEnumerator routine) { Engine.Resume (this, routine); }

		internal void Send (string message, params object[] args) {
			if (!messages.TryGetValue ((GetType (), message), out MethodInfo method))
				messages[(GetType (), message)] = method = GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke (this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) { }
	}

	public static class Debug {
		public static void Log (object message) { Console.Error.WriteLine (message); }
	}

	public static class Time {
		public static float deltaTime;
	}

	// The host sets the held buttons and the axes.
	public static class Input {
		public static readonly HashSet<string> buttons = new ();
		public static readonly Dictionary<string, float> axes = new ();
		internal static readonly HashSet<string> heldLastFrame = new ();

		public static bool GetButton (string name) => buttons.Contains (name);
		public static bool GetButtonDown (string name) => buttons.Contains (name) && !heldLastFrame.Contains (name);
		/// <summary>
		/// Returns the host's value exactly as set, with no smoothing, unlike Unity's GetAxis,
		/// which eases keyboard axes toward their target.
		/// </summary>
		public static float GetAxis (string name) => axes.GetValueOrDefault (name);
	}

	public static class Application {
		public static void LoadLevel (int index) { Engine.levelToLoad = index; }
	}

	public class Material : Object {
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		internal Material Copy () => (Material)MemberwiseClone ();
	}

	// Each renderer gets its own copy of its material on first use.
	public class Renderer : Component {
		Material shared = new ();
		[NonSerialized] bool own;

		public Material material {
			get { if (!own) { shared = shared.Copy (); own = true; } return shared; }
			set { shared = value; own = true; }
		}
	}

	public class TextMesh : Component {
		public string text;
	}

	public class Animator : Component {
		/// <summary>
		/// Both setters do nothing here, while Unity stores the parameter in the animator.
		/// </summary>
		public void SetFloat (string name, float value) { }
		public void SetBool (string name, bool value) { }
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play only raises isPlaying, and only Stop lowers it, whereas in Unity it drops back to
		/// false when the clip finishes.
		/// </summary>
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	// Moves straight toward its destination at speed, once a frame.
	public class NavMeshAgent : Component {
		public float speed = 3.5f;
		Vector3? destination;

		public void SetDestination (Vector3 target) { destination = target; }
		internal void Step () { if (destination is Vector3 d) transform.position = Vector3.MoveTowards (transform.position, d, speed * Time.deltaTime); }
	}

	public abstract class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		internal abstract (Vector3 min, Vector3 max) bounds { get; }
	}

	// Scaled by the object's localScale; rotation is ignored.
	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new (1, 1, 1);

		internal override (Vector3 min, Vector3 max) bounds {
			get {
				Vector3 c = transform.position + Vector3.Scale (center, transform.localScale), half = Vector3.Scale (size, transform.localScale) / 2;
				return (c - half, c + half);
			}
		}
	}

	public class CharacterController : Collider {
		public float height = 2;
		public float radius = 0.5f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		internal override (Vector3 min, Vector3 max) bounds {
			get { Vector3 half = new (radius, height / 2, radius); return (transform.position - half, transform.position + half); }
		}

		// One axis at a time, each stopped on contact with a non-trigger collider.
		public void Move (Vector3 motion) {
			Vector3 start = transform.position;
			for (int i = 0; i < 3; i++) {
				float d = motion[i];
				var (min, max) = bounds;
				foreach (Collider other in Engine.Colliders ()) {
					if (other == this || other.isTrigger)
						continue;
					var (otherMin, otherMax) = other.bounds;
					if (!Engine.Overlap ((min, max), (otherMin, otherMax), i, 1e-4f))
						continue;
					if (d > 0 && max[i] <= otherMin[i] + 1e-4f)
						d = Math.Min (d, otherMin[i] - max[i]);
					if (d < 0 && min[i] >= otherMax[i] - 1e-4f)
						d = Math.Max (d, otherMax[i] - min[i]);
				}
				if (i == 1)
					isGrounded = motion.y < 0 && d > motion.y;
				Vector3 p = transform.position;
				p[i] += d;
				transform.position = p;
			}
			velocity = (transform.position - start) / Time.deltaTime;
		}
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public static class Physics {
		// The nearest collider that the ray enters within maxDistance.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default;
			direction = direction.normalized;
			foreach (Collider c in Engine.Colliders ()) {
				var (min, max) = c.bounds;
				float enter = 0, exit = maxDistance;
				for (int i = 0; i < 3; i++) {
					float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
					enter = Math.Max (enter, Math.Min (t1, t2));
					exit = Math.Min (exit, Math.Max (t1, t2));
				}
				if (enter <= exit) {
					maxDistance = enter;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}
	}

	// The host side: the scene, the levels it can load, and one frame at a time.
	public static class Engine {
		public static readonly List<GameObject> scene = new ();
		public static readonly Dictionary<int, Action> levels = new ();
		internal static readonly List<(Object obj, double at)> doomed = new ();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, double at, int frame)> routines = new ();
		static HashSet<(Collider, Collider)> touching = new ();
		internal static double time;
		static int frame;
		internal static int? levelToLoad;

		// Every scene object goes, then the level's builder runs.
		public static void Load (int level) {
			foreach (GameObject g in scene.ToArray ())
				Kill (g);
			routines.Clear ();
			doomed.Clear ();
			touching.Clear ();
			levels[level] ();
		}

		// Takes an object and its children out of the scene: it runs nothing until instantiated.
		public static GameObject Prefab (GameObject original) {
			scene.Remove (original);
			foreach (Transform child in original.transform.children)
				Prefab (child.gameObject);
			return original;
		}

		internal static List<T> Live<T> () => scene.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<T> ().ToList ();
		internal static List<Collider> Colliders () => Live<Collider> ().Where (c => c.enabled).ToList ();

		internal static bool Overlap ((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b, int skipAxis = -1, float margin = 0) {
			for (int i = 0; i < 3; i++)
				if (i != skipAxis && (a.min[i] >= b.max[i] - margin || b.min[i] >= a.max[i] - margin))
					return false;
			return true;
		}

		public static void Step (float deltaTime) {
			Time.deltaTime = deltaTime;
			time += deltaTime;
			frame++;
			StartNewScripts ();
			Call ("Update");
			foreach (NavMeshAgent agent in Live<NavMeshAgent> ())
				agent.Step ();
			foreach (var r in routines.ToArray ()) {
				if (!r.owner || r.frame == frame || time < r.at - 1e-4 || !r.owner.gameObject.activeInHierarchy)
					continue;
				routines.Remove (r);
				Resume (r.owner, r.routine);
			}
			routines.RemoveAll (r => !r.owner);
			Call ("LateUpdate");
			// Scripts made this frame start before the overlap check, as they would before physics.
			StartNewScripts ();
			DetectTriggers ();
			foreach (var d in doomed.ToArray ())
				if (time >= d.at - 1e-4) {
					doomed.Remove (d);
					if (d.obj is GameObject g)
						Kill (g);
				}
			if (levelToLoad is int level) {
				levelToLoad = null;
				Load (level);
			}
			Input.heldLastFrame.Clear ();
			Input.heldLastFrame.UnionWith (Input.buttons);
		}

		static void Call (string message) {
			foreach (MonoBehaviour b in Live<MonoBehaviour> ())
				if (b.started)
					b.Send (message);
		}

		static void StartNewScripts () {
			foreach (MonoBehaviour b in Live<MonoBehaviour> ())
				if (!b.started) {
					b.started = true;
					// Start, Update, LateUpdate and OnTriggerEnter are the only messages this
					// engine sends; Unity also calls Awake, OnEnable, OnTriggerExit and others.
					b.Send ("Start");
				}
		}

		// Runs a coroutine to its next yield: null resumes next frame, WaitForSeconds after that much game time.
		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext ())
				routines.Add ((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0), frame));
		}

		static void DetectTriggers () {
			List<Collider> colliders = Colliders ();
			HashSet<(Collider, Collider)> now = new ();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap (a.bounds, b.bounds))
						continue;
					now.Add ((a, b));
					if (!touching.Contains ((a, b))) {
						a.gameObject.Send ("OnTriggerEnter", b);
						b.gameObject.Send ("OnTriggerEnter", a);
					}
				}
			touching = now;
		}

		static void Kill (GameObject g) {
			foreach (Transform child in g.transform.children.ToArray ())
				Kill (child.gameObject);
			g.transform.parent = null;
			scene.Remove (g);
			g.destroyed = true;
			foreach (Component c in g.components)
				c.destroyed = true;
		}

		// Copies the object with its children; each component's fields are copied, and a reference
		// into the original's hierarchy points into the copy's.
		internal static GameObject Clone (GameObject original, Vector3 position, Quaternion rotation) {
			var copies = new Dictionary<object, object> ();
			void Pair (GameObject g) {
				var copy = new GameObject (g.name);
				copies[g] = copy;
				copies[g.transform] = copy.transform;
				foreach (Component c in g.components.Skip (1))
					copies[c] = copy.Add ((Component)Activator.CreateInstance (c.GetType ()));
				foreach (Transform child in g.transform.children)
					Pair (child.gameObject);
			}
			Pair (original);
			foreach (var (from, to) in copies)
				for (Type t = from.GetType (); t != typeof (object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.Attributes.HasFlag (FieldAttributes.NotSerialized)) {
							object value = f.GetValue (from);
							f.SetValue (to, value != null && copies.TryGetValue (value, out object copy) ? copy : value);
						}
			var root = (GameObject)copies[original];
			root.name += "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			foreach (Transform child in copies.Values.OfType<Transform> ())
				child.parent?.children.Add (child);
			return root;
		}
	}
}
