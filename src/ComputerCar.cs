using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drives toward the child transforms of waypointContainer in hierarchy order, steering and
/// throttling toward the current one.
/// </summary>
public class ComputerCar : MonoBehaviour {
	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	public WheelCollider RearLeftWheel;
	public WheelCollider RearRightWheel;
	
	public float[] GearRatio;
	public int CurrentGear = 0;
	
	public int SteerSpeed = 5;
	
	public int lap = 0;
	public int currentCheckpoint = 0;
	public int cpProgress = 0;
	
	public GameObject player;
	
	public GameObject waypointContainer;
	private List<Transform> waypoints;
	private int currentWaypoint;
	
	private float inputSteer;
	private float inputTorque;
	
	private float speedMultiplier = 1;
	
	public float EngineTorque = 600;
	public float MaxEngineRPM = 3000;
	public float MinEngineRPM = 1000;
	private float EngineRPM;
	
	private bool applyBrakes;
	
	private float resetTimer;
	
	void  Start (){
	// A centre of mass below the body makes the car less likely to roll over.
	rigidbody.centerOfMass = new Vector3(0, -2, 0);
	GetWaypoints();
	
	// Starting at 1 means one second of slow driving is enough before the first reposition.
	resetTimer = 1;
	} 
	

	
	public void ResetEverything(){
		FrontLeftWheel.steerAngle = 0;
		FrontRightWheel.steerAngle = 0;
		RearLeftWheel.steerAngle = 0;
		RearRightWheel.steerAngle = 0;
		lap = 0;
		cpProgress = 0;
		currentCheckpoint = 0;

		
		// Kinematic so physics stops moving the car.
		rigidbody.isKinematic = true;

	
	}
	
	void  Update (){
		PlayerCar playerScript = (PlayerCar)player.GetComponent(typeof(PlayerCar));
		// Does nothing until the player's start countdown sets play.
		if (!playerScript.play)
			return;
		
		NavigateTowardsWaypoint();
		

		// Average front wheel rpm times the gear ratio. For example, 500 rpm at ratio 4 gives
		// 2000.
		EngineRPM = (FrontLeftWheel.rpm + FrontRightWheel.rpm)/2*GearRatio[CurrentGear];
		
		// check each gear ratio to choose correct transmission at specified speed
		ShiftGears();
		
		applyBrakes = false;
		speedMultiplier = 1;
		
		// Within these waypoint indices torque is scaled to 0.6, and the car brakes while its
		// speed is above 70.
		if ((currentWaypoint >= 15 && currentWaypoint <= 20) || (currentWaypoint >= 54 && currentWaypoint <= 57)){
			speedMultiplier = 0.6f;
			if (rigidbody.velocity.magnitude <= 70){
				applyBrakes = false;
			}
			else{
				applyBrakes = true;
			}
		}
		
		if (applyBrakes){
			FrontLeftWheel.motorTorque = -20;
			FrontRightWheel.motorTorque = -20;
		}
		else{
				// multiply the engine torque by the corresponding gear ratio and also input throttle
			FrontLeftWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*inputTorque*speedMultiplier;
			FrontRightWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*inputTorque*speedMultiplier;
		}
		
		// apply the horizontal input to the wheel collider's current steering angle
		FrontLeftWheel.steerAngle = 11 * inputSteer;
		// Steering is at most 11 degrees either way, because inputSteer lies between -1 and 1.
		FrontRightWheel.steerAngle = 11 * inputSteer;
		
		// Slow time adds up. Once it reaches 2, the car is put back on the track.
		if (rigidbody.velocity.magnitude < 5)
			resetTimer += Time.deltaTime;
		
		if (resetTimer >= 2)
			resetPosition();
		
	}
	

	
	/// <summary>
	/// Places the car 1 unit above the previous waypoint, facing the current one. From waypoint 0
	/// the previous one wraps to the last.
	/// </summary>
	public void resetPosition(){
		resetTimer = 0;
		transform.rotation = Quaternion.identity;
		int prevWaypoint = currentWaypoint - 1;
		if (prevWaypoint == -1)
			prevWaypoint = waypoints.Count-1;
		
		Transform curPoint = waypoints[currentWaypoint];
		Transform prevPoint = waypoints[prevWaypoint];
		
		Vector3 pos = transform.position;
		pos.x = prevPoint.position.x;
		pos.y = prevPoint.position.y + 1;
		pos.z = prevPoint.position.z;
		transform.position = pos;
		transform.LookAt(curPoint);
	}
	
	/// <summary>
	/// Above MaxEngineRPM this picks the first gear that keeps front-left rpm * ratio under the
	/// maximum. Below MinEngineRPM it picks the last gear that keeps it over the minimum. If no
	/// gear fits, the current gear stays.
	/// </summary>
	public void ShiftGears(){
		int AppropriateGear = 0;
		
		// if engine rpm is greater than max threshold, increase gear
		if (EngineRPM >= MaxEngineRPM){
			 AppropriateGear = CurrentGear;
			for (int i =0; i<GearRatio.Length; i++){
				if (FrontLeftWheel.rpm * GearRatio[i] < MaxEngineRPM){
					AppropriateGear = i;
					break;
				}
			} 
			
			CurrentGear = AppropriateGear;
		}
		
		// decrease gear if engine rpm is lower than min threshold
		if (EngineRPM <= MinEngineRPM){
			AppropriateGear = CurrentGear;
			for (int j =  GearRatio.Length-1; j>=0; j--){
				if (FrontLeftWheel.rpm * GearRatio[j] > MinEngineRPM){
					AppropriateGear = j;
					break;
				}
			} 
			
			CurrentGear = AppropriateGear;
		}
	}
	
	public void GetWaypoints(){
		// get all child Transform components in waypointContainer.
		Component[] allWaypoints = waypointContainer.GetComponentsInChildren(typeof(Transform));
	
		waypoints = new List<Transform>();
		
		// add all waypoints to waypoints array except the parent. 
		foreach (Transform waypoint in allWaypoints){
			if (waypoint != waypointContainer.transform){
				waypoints.Add(waypoint);
			}
		}
	}
	
	public void NavigateTowardsWaypoint(){
		// find next waypoint's position in car's local space
		Transform curWaypoint = waypoints[currentWaypoint];
		// The waypoint is taken at the car's own height, so only the horizontal offset affects
		// steering.
		Vector3 nextWaypointPos = transform.InverseTransformPoint(new Vector3(curWaypoint.position.x, transform.position.y,curWaypoint.position.z));

	
		// convert local space value to a number between -1 and 1
		inputSteer = nextWaypointPos.x / nextWaypointPos.magnitude;
		
		// There is throttle only when the target is roughly ahead. Torque is the forward share
		// minus the steer. For example, z/mag 0.95 with steer 0.3 gives 0.65.
		if (Mathf.Abs(inputSteer) < 0.5f)
			inputTorque = nextWaypointPos.z / nextWaypointPos.magnitude - Mathf.Abs(inputSteer);
		else
			inputTorque = 0;
		
		// add one to current waypoint until it is "close enough" and then move on to the next one
		if (nextWaypointPos.magnitude < 1.5f){
			currentWaypoint++;
			if (currentWaypoint >= waypoints.Count)
				currentWaypoint = 0;
		}
	    
		
	}
	
	
	void  OnGUI (){
 	}
}
