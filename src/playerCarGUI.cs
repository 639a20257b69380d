using UnityEngine;

public partial class PlayerCar : MonoBehaviour {
	
	void OnGUI(){
		// The controls are laid out in the originalWidth x originalHeight design size and scaled to the screen.
		scale = new Vector3(Screen.width / originalWidth, Screen.height / originalHeight, 1);
		playRect = scaled(300, 190, 200, 100);
		leftRect = scaled(20, 360, 100, 100);
		rightRect = scaled(140, 360, 100, 100);
		brakeRect = scaled(560, 360, 100, 100);
		gasRect = scaled(680, 360, 100, 100);
		
		// The play button shows while no race and no countdown runs.
		if (!play && countDown < 0 && GUI.Button(playRect, playTexture)){
			countDown = 3;
			audio.mute = false;
			computerCar().rigidbody.isKinematic = false;
		}
		
		// The controls count while they are held.
		if (Application.platform == RuntimePlatform.Android){
			throttle = GUI.RepeatButton(gasRect, gasTexture);
			brake = GUI.RepeatButton(brakeRect, brakeTexture);
			turnRate = 0;
			if (GUI.RepeatButton(leftRect, leftTexture))
				turnRate = -1;
			if (GUI.RepeatButton(rightRect, rightTexture))
				turnRate = 1;
		}
		
		GUI.Label(scaled(10, 10, 300, 40), "Lap " + lap + "/3   " + lapTimer.ToString("0.00"), customFontStyle);
	}
	
	private Rect scaled(float x, float y, float width, float height){
		return new Rect(x * scale.x, y * scale.y, width * scale.x, height * scale.y);
	}
	
	private ComputerCar computerCar(){
		return (ComputerCar)GameObject.Find("computerCar").GetComponent(typeof(ComputerCar));
	}
	
	/// <summary>
	/// Puts the race back as it was before the first start, with the car before the start line.
	/// </summary>
	public void resetEverything(){
		lap = 0;
		cpProgress = 0;
		currentCheckpoint = 0;
		lapTimer = 0;
		play = false;
		lightColor = 0;
		
		goText.enabled = false;
		Color col = goText.color;
		col.a = 1;
		goText.color = col;
		
		audio.mute = true;
		resetVehicle();
		computerCar().ResetEverything();
	}
}
