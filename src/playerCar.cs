/*
 * Drives the player car and runs the race flow. Update first runs the start-light countdown that
 * sets play, then the finish sequence once lap reaches 3. While racing it derives engine RPM from
 * the rear wheels, shifts gears and updates position. It then applies rear torque and front
 * steering from touch flags on Android or input axes elsewhere. Checkpoint counters are advanced
 * by the checkpoint trigger script.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class PlayerCar : MonoBehaviour {
	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	public WheelCollider RearLeftWheel;
	public WheelCollider RearRightWheel;
	
	public float[] GearRatio;
	public int CurrentGear = 0;
	
	public int SteerSpeed = 5;
	
	private Rect rightRect;
	private Rect leftRect;
	private Rect gasRect;
	private Rect brakeRect;
	private Rect playRect;
	public GUIStyle customFontStyle;
	
	public float EngineTorque = 600;
	public float MaxEngineRPM = 3000;
	public float MinEngineRPM = 1000;
	private float EngineRPM;
	
	public float originalWidth = 800;
	public float originalHeight = 480;
	private Vector3 scale;
	private bool throttle; 
	private bool brake;
	public Vector3 zeroAc;
	public Vector3 curAc;
	public float smooth = 0.5f;
	public float GetAxisH;
	
	public Texture playTexture;
	public Texture brakeTexture;
	public Texture gasTexture;
	public Texture rightTexture;
	public Texture leftTexture;
	
	public int currentCheckpoint = 0;
	public int cpProgress = 0;	
	/// <summary>
	/// 0 when the player last reached a checkpoint ahead of the computer, 1 otherwise.
	/// </summary>
	public int cpArrival;
	/// <summary>
	/// Seconds left in the finish sequence; while positive, driving input is skipped.
	/// </summary>
	private float gameOverT;	
	
	public GUIText goText;
	
	public int position = 2;
	public int lap = 0;
	
	public bool play = false;
	
	private int turnRate = 0;
	/// <summary>
	/// Starts at -1, so the countdown block only runs once this is set to zero or more.
	/// </summary>
	private float countDown = -1;
	private int lightColor = 0;
	
	private float lapTimer = 0.0f;

	private List<Transform> checkpoints;
	public GameObject checkpointContainer;
	
	void Start(){
		// Lowers the center of mass to make the car harder to tip.
		rigidbody.centerOfMass = new Vector3(0, -2, -0.5f);

		getCheckpoints();
		audio.mute = true;	
	} 
	
	public void getCheckpoints(){
			// get all child Transform components in checkpointContainer.
		Component[] allCheckpoints = checkpointContainer.GetComponentsInChildren(typeof(Transform));
	
		checkpoints = new List<Transform>();
		
		// add all checkpoints to checkpoints list except the parent. 
		foreach (Transform checkpoint in allCheckpoints){
			// GetComponentsInChildren includes the container itself, so it is skipped; list
			// indexes serve as checkpoint numbers.
			if (checkpoint != checkpointContainer.transform){
				checkpoints.Add(checkpoint);
			}
		}
	}
	
	public void resetVehicle(){
		int prevCheckpoint = currentCheckpoint - 1;
		// Checkpoint 0 wraps back to the last of the nine checkpoints.
		if (prevCheckpoint == -1)
			prevCheckpoint = 8;
		
		Transform prevPoint = checkpoints[prevCheckpoint];
		
		Vector3 pos = transform.position;
		pos.x = prevPoint.position.x;
		pos.y = prevPoint.position.y - 10;
		pos.z = prevPoint.position.z;
		transform.position = pos;
		transform.rotation = prevPoint.rotation;
	}
	
	/// <summary>
	/// Recolors every Renderer under Start/Lights and bumps lightColor, so each countdown stage
	/// below fires only once.
	/// </summary>
	public void setLightColor(Color col){
		lightColor++;
        Component[] lights = GameObject.Find("Start/Lights").GetComponentsInChildren(typeof(Renderer));
        foreach(Renderer lightRenderer in lights){
            lightRenderer.material.color = col;
        }
		
	}
	
	void Update (){
		if (Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
		
		if (countDown >= 0){
			countDown -= Time.deltaTime;
			
			// Turns yellow at 2 seconds left, then green at 1; play begins when the timer drops
			// below zero.
			if (countDown <= 2 && lightColor == 0){
				setLightColor(Color.yellow);
			}
			if (countDown <= 1 && lightColor == 1){
				setLightColor(Color.green);
			}
			
			if (countDown < 0){
				play = true;
			}
		}
		
		if (gameOverT > 0){
		
			gameOverT -= Time.deltaTime;
			if (gameOverT <= 0){
				gameOverT = 0;
				resetEverything();			
				
				if (Application.platform == RuntimePlatform.Android){
					AdMobPluginDemoScript adMobScript = (AdMobPluginDemoScript)GameObject.Find("AdMobPlugin").GetComponent(typeof(AdMobPluginDemoScript));
					adMobScript.showInterstitial();
				}
			}

			else if (gameOverT <= 2){
				// Fades the text during the last two seconds; with 1 second left, alpha is 0.5.
				float alphaVal = gameOverT / 2;
				Color col = goText.color;
				col.a = alphaVal;
				goText.color = col;
			}
		}
		else{
			if (!play)
				return;
		
			// Setting gameOverT makes the next frames take the finish branch, so this runs once
			// per race.
			if (lap >= 3){
				gameOverT = 3;
				goText.enabled = true;		
				// Position 0 reads "1st place" and position 1 reads "2nd place".
				string goString = (position+1) + "st place";
				if (position == 1)
					goString = (position+1) + "nd place";
				goText.text = goString;
			}
			
			lapTimer += Time.deltaTime;

			// Average rear-wheel rpm times the gear ratio; rpm 500 at ratio 4 gives 2000.
			EngineRPM = (RearLeftWheel.rpm + RearRightWheel.rpm)/2*GearRatio[CurrentGear];
			
			// check each gear ratio to choose correct transmission at specified speed

			 ShiftGears();
			 getPosition();
			  
			// Pitch rises with RPM from a base of 0.5 and is capped at 2; 1500 of 3000 gives 1.0.
			audio.pitch = Mathf.Abs(EngineRPM / MaxEngineRPM) + 0.5f;
			 
			if (audio.pitch > 2)
			{
			 	audio.pitch = 2;
			}
			
			float handling = 1;

			Vector3 relVelocity = transform.InverseTransformDirection(rigidbody.velocity);
	
			// Negative local forward speed means reversing, where steering is scaled up by 1.6.
			if (relVelocity.z <0)
			{
				handling = 1.6f;
			}

			// On Android the throttle and brake flags give full forward, full reverse or zero
			// torque, and turnRate sets the steering.
			if (Application.platform == RuntimePlatform.Android){
				if (throttle){
							
						RearLeftWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*1;
						RearRightWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*1;
					
				}
				else if (brake){
				

						
						RearLeftWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*-1;
						RearRightWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*-1;
				}
				else{
					RearLeftWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*0;
					RearRightWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*0;
				}
				
				FrontLeftWheel.steerAngle = SteerSpeed * turnRate * handling;
				FrontRightWheel.steerAngle = SteerSpeed * turnRate * handling;
			}
			else{
				RearLeftWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*Input.GetAxis("Vertical");
				RearRightWheel.motorTorque = (EngineTorque/GearRatio[CurrentGear])*Input.GetAxis("Vertical");
			
				FrontLeftWheel.steerAngle = SteerSpeed * Input.GetAxis("Horizontal") * handling;
				FrontRightWheel.steerAngle = SteerSpeed * Input.GetAxis("Horizontal") * handling;
			}
	 }
	}
	
	/// <summary>
	/// Compares checkpoint progress with the computer car found by name.
	/// </summary>
	public void getPosition(){
		ComputerCar computerScript = (ComputerCar)GameObject.Find("computerCar").GetComponent(typeof(ComputerCar));
		
		int margin = 0;
	
		if (computerScript.cpProgress > cpProgress)
			margin++;
		
		if (margin == 2){
			position = margin;
		}
		else{
			// position takes the 0-or-1 arrival value stored by the checkpoint trigger.
			position = cpArrival;	
		}
	}
		
	


	/// <summary>
	/// Reads FrontLeftWheel.rpm rather than the rear-wheel average that EngineRPM comes from.
	/// </summary>
	public void ShiftGears(){
	
		int AppropriateGear = 0;
	
		// if engine rpm is greater than max threshold, increase gear
		if (EngineRPM >= MaxEngineRPM) {
		     AppropriateGear = CurrentGear;
		    // Upshift picks the lowest gear whose ratio keeps wheel rpm times ratio under the
		    // maximum. With ratios 4, 3, 2, wheel rpm 900 and max 3000, 3600 fails and 2700
		    // passes, so the gear becomes 1.
		    for (int i = 0; i < GearRatio.Length; i ++) {
		        if (FrontLeftWheel.rpm * GearRatio[i] < MaxEngineRPM) {
		            AppropriateGear = i;
		            break;
		        }
		    }
    
			CurrentGear = AppropriateGear;
		}

		// decrease gear if engine rpm is lower than min threshold
		if (EngineRPM <= MinEngineRPM) {
		     AppropriateGear = CurrentGear;
		    // Downshift searches from the highest gear for the first ratio that lifts wheel rpm
		    // times ratio above the minimum. If none does, the gear stays unchanged.
		    for (int j = GearRatio.Length-1; j >= 0; j --) {
		        if (FrontLeftWheel.rpm * GearRatio[j] > MinEngineRPM ) {
		            AppropriateGear = j;
		            break;
		        }
		    }
		    
		    CurrentGear = AppropriateGear;
		}


	}
}
