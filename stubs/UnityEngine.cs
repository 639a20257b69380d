// A stand-in for the game engine (namespace UnityEngine), so that the scripts in src/ run outside it.
// It holds only what the scripts call, and what the host (example/) needs to build a scene, call
// the scripts and read what they did. There is no physics engine and no renderer: the host moves the
// bodies and sets the wheels' rpm, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class GameObject {
		// Every object made since the host last cleared the scene, in the order they were made.
		public static List<GameObject> all = new List<GameObject>();
		public string name;
		public string tag = "Untagged";
		public Transform transform;
		public List<GameObject> children = new List<GameObject>();
		private List<Component> components = new List<Component>();
		private GameObject parent;

		public GameObject(string name, GameObject parent = null){
			this.name = name;
			this.parent = parent;
			if (parent != null)
				parent.children.Add(this);
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new(){
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		// A name, or a path such as "Start/Lights": a root object, then its child of that name.
		public static GameObject Find(string name){
			string[] path = name.Split('/');
			GameObject found = path.Length == 1 ? all.Find(o => o.name == name) : all.Find(o => o.parent == null && o.name == path[0]);
			for (int i = 1; i < path.Length && found != null; i++)
				found = found.children.Find(o => o.name == path[i]);
			return found;
		}

		public Component GetComponent(Type type){
			return components.Find(type.IsInstanceOfType);
		}

		// This object's components first, then those of all below it in hierarchy order.
		public Component[] GetComponentsInChildren(Type type){
			List<Component> found = components.FindAll(type.IsInstanceOfType);
			foreach (GameObject child in children)
				found.AddRange(child.GetComponentsInChildren(type));
			return found.ToArray();
		}

		// Calls the method on each script of this object that has it, private or not.
		public void SendMessage(string methodName, object argument = null){
			foreach (Component component in components){
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (component is MonoBehaviour && method != null)
					method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
			}
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Rigidbody rigidbody { get { return (Rigidbody)gameObject.GetComponent(typeof(Rigidbody)); } }
		public AudioSource audio { get { return (AudioSource)gameObject.GetComponent(typeof(AudioSource)); } }
	}

	public class MonoBehaviour : Component {}

	// World values: a child does not follow its parent's moves.
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 InverseTransformPoint(Vector3 point){
			return InverseTransformDirection(point - position);
		}

		public Vector3 InverseTransformDirection(Vector3 direction){
			return Quaternion.Inverse(rotation) * direction;
		}

		public void LookAt(Transform target){
			rotation = Quaternion.LookRotation(target.position - position);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return a + -b; }
		public static Vector3 operator -(Vector3 a){ return a * -1; }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w){
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Inverse(Quaternion q){
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		// Turns +z toward forward with no roll: a pitch about x, then a yaw about y.
		public static Quaternion LookRotation(Vector3 forward){
			double yaw = Math.Atan2(forward.x, forward.z) / 2;
			double pitch = Math.Atan2(-forward.y, Math.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
			return new Quaternion((float)(Math.Cos(yaw) * Math.Sin(pitch)), (float)(Math.Sin(yaw) * Math.Cos(pitch)),
				(float)(-Math.Sin(yaw) * Math.Sin(pitch)), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
		}

		// v + w t + u x t, where u is the vector part and t = 2 u x v.
		public static Vector3 operator *(Quaternion q, Vector3 v){
			float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color yellow { get { return new Color(1, 1, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height){
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public static float Abs(float f){ return Math.Abs(f); }
	}

	public class Rigidbody : Component {
		public Vector3 centerOfMass;
		public bool isKinematic;
		// Set by the host.
		public Vector3 velocity;
		// Every force applied, for the host to read.
		public List<(Vector3 force, Vector3 position)> forces = new List<(Vector3 force, Vector3 position)>();

		public void AddForceAtPosition(Vector3 force, Vector3 position){
			forces.Add((force, position));
		}
	}

	public struct WheelHit {
		public Vector3 point;
	}

	public class WheelCollider : Component {
		// The scripts set steerAngle and motorTorque, the host sets rpm.
		public float steerAngle, motorTorque, rpm, radius, suspensionDistance;

		// The ground is flat at y = 0; the wheel touches it when its centre is no higher than
		// radius + suspensionDistance, and the hit point is straight below the centre.
		public bool GetGroundHit(out WheelHit hit){
			Vector3 centre = transform.position;
			hit = new WheelHit { point = new Vector3(centre.x, 0, centre.z) };
			return centre.y <= radius + suspensionDistance;
		}
	}

	public class Collider : Component {}

	public class AudioSource : Component {
		public bool mute;
		public float pitch = 1;
	}

	public class Material {
		public Color color;
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class GUIText : Component {
		public string text;
		public Color color;
		public bool enabled;
	}

	public class GUIStyle {}

	public class Texture {}

	public static class Time {
		// Set by the host for each frame.
		public static float deltaTime;
	}

	public enum KeyCode { Escape }

	public static class Input {
		// Set by the host: the axes' values, and the keys pressed this frame.
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static float GetAxis(string axisName){
			return axes.TryGetValue(axisName, out float value) ? value : 0;
		}

		public static bool GetKeyDown(KeyCode key){
			return keysDown.Contains(key);
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application {
		// Set by the host.
		public static RuntimePlatform platform;
		// Read by the host.
		public static bool quitRequested;

		public static void Quit(){
			quitRequested = true;
		}
	}

	public static class Gizmos {
		// Nothing is drawn: the spheres are kept for the host to read.
		public static List<(Vector3 center, float radius)> spheres = new List<(Vector3 center, float radius)>();

		public static void DrawSphere(Vector3 center, float radius){
			spheres.Add((center, radius));
		}
	}

	public static class Screen {
		// Set by the host.
		public static int width, height;
	}

	public static class GUI {
		// Where the host presses, in screen pixels; null while nothing is pressed.
		public static Vector3? pointer;
		// What was drawn since the host last cleared them: each button's rect and texture, each label's text.
		public static List<(Rect rect, Texture image)> buttons = new List<(Rect rect, Texture image)>();
		public static List<string> labels = new List<string>();

		public static bool Button(Rect position, Texture image){
			return RepeatButton(position, image);
		}

		// Whether the pointer is pressed inside the button.
		public static bool RepeatButton(Rect position, Texture image){
			buttons.Add((position, image));
			return pointer is Vector3 p && p.x >= position.x && p.x < position.x + position.width && p.y >= position.y && p.y < position.y + position.height;
		}

		public static void Label(Rect position, string text, GUIStyle style){
			labels.Add(text);
		}
	}
}
