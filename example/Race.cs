// The engine's part, and no more: builds the race scene with the engine stand-in's objects, calls
// the scripts as the engine does, presses the play button and moves the cars. It is no physics
// engine: each car goes round a circular track at a speed that follows its own motor torque.
//   dotnet run --project example              a race, holding Vertical at 1
//   dotnet run --project example -- android   the same as on Android, holding the gas control
using System;
using System.Linq;
using UnityEngine;

public class Race {
	public const float TrackRadius = 100, FrameTime = 0.02f;
	// Each second a car's speed gains TorqueToSpeed times its wheels' torque and loses Drag times itself.
	const float TorqueToSpeed = 0.125f, Drag = 1;

	public GameObject player, computer, checkpoints, waypoints, lights;
	public PlayerCar playerCar;
	public ComputerCar computerCar;
	public Collider playerCollider, computerCollider;
	public GUIText goText;
	public AdMobPluginDemoScript adMob;

	// The race scene, as the engine loads it, with Awake and Start called on every script.
	public static Race Build(bool android){
		GameObject.all.Clear();
		Input.axes.Clear();
		Input.keysDown.Clear();
		Gizmos.spheres.Clear();
		GUI.pointer = null;
		Application.quitRequested = false;
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		Time.deltaTime = FrameTime;
		Screen.width = 1280;
		Screen.height = 720;

		Race race = new Race();
		race.checkpoints = new GameObject("Checkpoints");
		for (int i = 0; i < 9; i++){
			GameObject checkpoint = new GameObject("Checkpoint" + i, race.checkpoints);
			checkpoint.AddComponent<CheckpointEvent>().order = i;
			Place(checkpoint.transform, i * 2 * Math.PI / 9);
			checkpoint.transform.position += Vector3.up * 10;
		}
		race.waypoints = new GameObject("Waypoints");
		race.waypoints.AddComponent<DrawWaypointsGizmo>();
		for (int i = 0; i < 60; i++)
			Place(new GameObject("Waypoint" + i, race.waypoints).transform, i * 2 * Math.PI / 60);
		race.lights = new GameObject("Lights", new GameObject("Start"));
		for (int i = 0; i < 3; i++)
			new GameObject("Light" + i, race.lights).AddComponent<Renderer>().material.color = new Color(1, 0, 0);
		race.goText = new GameObject("GameOverText").AddComponent<GUIText>();
		race.goText.color = new Color(1, 1, 1);
		race.adMob = new GameObject("AdMobPlugin").AddComponent<AdMobPluginDemoScript>();

		PlayerCar p = race.playerCar = Car<PlayerCar>("playerCar", -0.02, out WheelCollider[] wheels);
		race.player = p.gameObject;
		race.player.tag = "Player";
		race.playerCollider = race.player.AddComponent<Collider>();
		race.player.AddComponent<AudioSource>();
		p.FrontLeftWheel = wheels[0];
		p.FrontRightWheel = wheels[1];
		p.RearLeftWheel = wheels[2];
		p.RearRightWheel = wheels[3];
		p.GearRatio = new float[] { 5, 4, 3, 2 };
		p.checkpointContainer = race.checkpoints;
		p.goText = race.goText;
		p.customFontStyle = new GUIStyle();
		p.playTexture = new Texture();
		p.gasTexture = new Texture();
		p.brakeTexture = new Texture();
		p.leftTexture = new Texture();
		p.rightTexture = new Texture();

		ComputerCar c = race.computerCar = Car<ComputerCar>("computerCar", -0.04, out wheels);
		race.computer = c.gameObject;
		race.computerCollider = new GameObject("Computer1", race.computer).AddComponent<Collider>();
		c.FrontLeftWheel = wheels[0];
		c.FrontRightWheel = wheels[1];
		c.RearLeftWheel = wheels[2];
		c.RearRightWheel = wheels[3];
		c.GearRatio = new float[] { 5, 4, 3, 2 };
		c.player = race.player;
		c.waypointContainer = race.waypoints;

		race.Send("Awake");
		race.Send("Start");
		return race;
	}

	// A car on the road at this angle of the track: a body, wheels front left, front right, rear
	// left and rear right, and an anti-roll bar on each axle.
	static T Car<T>(string name, double angle, out WheelCollider[] wheels) where T : Component, new(){
		GameObject car = new GameObject(name);
		Place(car.transform, angle);
		car.AddComponent<Rigidbody>();
		wheels = new WheelCollider[4];
		for (int i = 0; i < 4; i++){
			wheels[i] = new GameObject("Wheel" + i, car).AddComponent<WheelCollider>();
			wheels[i].radius = 0.4f;
			wheels[i].suspensionDistance = 0.2f;
			wheels[i].transform.position = car.transform.position + car.transform.rotation * new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.5f, i < 2 ? 1.3f : -1.3f);
			wheels[i].transform.rotation = car.transform.rotation;
		}
		for (int axle = 0; axle < 4; axle += 2){
			AntiRoll bar = car.AddComponent<AntiRoll>();
			bar.WheelL = wheels[axle];
			bar.WheelR = wheels[axle + 1];
		}
		return car.AddComponent<T>();
	}

	void Send(string message){
		foreach (GameObject o in GameObject.all)
			o.SendMessage(message);
	}

	// One frame, as the engine runs it.
	public void Frame(){
		Send("Update");
		Send("FixedUpdate");
		Move(playerCar, playerCollider);
		Move(computerCar, computerCollider);
		GUI.buttons.Clear();
		GUI.labels.Clear();
		Send("OnGUI");
	}

	// Holds the pointer on the button that GUI drew with this texture.
	public void Press(Texture image){
		Rect r = GUI.buttons.Find(b => b.image == image).rect;
		GUI.pointer = new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0);
	}

	public void Cross(int order, Collider car){
		checkpoints.children[order].SendMessage("OnTriggerEnter", car);
	}

	// The engine's physics, and no more: a body that is not kinematic goes along the track at a
	// speed that follows its wheels' torque, its wheels turn with it, and it triggers the
	// checkpoints that it passes.
	void Move(Component car, Collider collider){
		Rigidbody body = car.rigidbody;
		Component[] wheels = car.gameObject.GetComponentsInChildren(typeof(WheelCollider));
		float speed = 0;
		if (!body.isKinematic){
			speed = car.transform.InverseTransformDirection(body.velocity).z;
			speed += (TorqueToSpeed * wheels.Sum(w => ((WheelCollider)w).motorTorque) - Drag * speed) * Time.deltaTime;
		}
		double from = Angle(car.transform.position), to = from + speed * Time.deltaTime / TrackRadius;
		float height = car.transform.position.y;
		Place(car.transform, to);
		car.transform.position += Vector3.up * height;
		body.velocity = car.transform.rotation * new Vector3(0, 0, speed);
		foreach (WheelCollider wheel in wheels)
			wheel.rpm = speed * 60 / (2 * (float)Math.PI * wheel.radius);
		for (int i = 0; i < 9; i++){
			double ahead = Angle(checkpoints.children[i].transform.position) - Math.Min(from, to);
			if (ahead - 2 * Math.PI * Math.Floor(ahead / (2 * Math.PI)) < Math.Abs(to - from))
				Cross(i, collider);
		}
	}

	// Where a point is round the track, in radians; the cars go the way it grows.
	public static double Angle(Vector3 point){
		return Math.Atan2(point.x, point.z);
	}

	static void Place(Transform transform, double angle){
		transform.position = new Vector3((float)(TrackRadius * Math.Sin(angle)), 0, (float)(TrackRadius * Math.Cos(angle)));
		transform.rotation = Quaternion.LookRotation(new Vector3((float)Math.Cos(angle), 0, (float)-Math.Sin(angle)));
	}

	static void Main(string[] args){
		bool android = args.Length > 0 && args[0] == "android";
		Race race = Build(android);
		race.waypoints.SendMessage("OnDrawGizmos");
		Console.WriteLine("waypoint gizmos: " + Gizmos.spheres.Count + " spheres drawn");
		Input.axes["Vertical"] = 1;
		race.Frame();
		race.Press(race.playerCar.playTexture);
		string[] shown = new string[7];
		bool raced = false;
		for (int frame = 1; frame < 100000 && !Application.quitRequested; frame++){
			race.Frame();
			// The play button is let go once it has started the countdown.
			if (frame == 1){
				GUI.pointer = null;
				if (android)
					race.Press(race.playerCar.gasTexture);
			}
			Color light = ((Renderer)race.lights.GetComponentsInChildren(typeof(Renderer))[0]).material.color;
			string[] now = {
				"lights " + (light.Equals(Color.green) ? "green" : light.Equals(Color.yellow) ? "yellow" : "red"),
				"player lap " + race.playerCar.lap,
				"computer lap " + race.computerCar.lap,
				"player gear " + race.playerCar.CurrentGear,
				"player position " + race.playerCar.position + " (0 leads)",
				"game-over text " + (race.goText.enabled ? "\"" + race.goText.text + "\"" : "hidden"),
				"interstitials asked for " + race.adMob.interstitialsAsked };
			for (int i = 0; i < now.Length; i++)
				if (now[i] != shown[i])
					Console.WriteLine($"{frame * FrameTime,6:F2} s  {now[i]}");
			shown = now;
			if (raced && !race.playerCar.play){
				Vector3 at = race.player.transform.position;
				Console.WriteLine($"{frame * FrameTime,6:F2} s  reset: laps {race.playerCar.lap} and {race.computerCar.lap}, player car at ({at.x:F0}, {at.z:F0}), before the start line at (0, 100), computer car kinematic: {race.computerCar.rigidbody.isKinematic}");
				break;
			}
			raced |= race.playerCar.play;
		}
	}
}
