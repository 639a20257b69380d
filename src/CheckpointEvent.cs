/*
 * Advances lap and checkpoint counters when the player car or the computer car enters this
 * checkpoint's trigger, but only if it is that car's next expected checkpoint.
 */
using UnityEngine;

public class CheckpointEvent : MonoBehaviour{
	public int order = 0;
	
	void OnTriggerEnter(Collider trigger){
		ComputerCar computerScript = (ComputerCar)GameObject.Find("computerCar").GetComponent(typeof(ComputerCar));
		if (trigger.tag == "Player"){
			PlayerCar playerScript = (PlayerCar)GameObject.Find("playerCar").GetComponent(typeof(PlayerCar));
			// Checkpoint 0 is the lap line, so passing it raises lap; lap 1 starts on the first
			// crossing.
			if (playerScript.currentCheckpoint == order){
				if (playerScript.currentCheckpoint == 0)
					playerScript.lap++;
				
				playerScript.cpProgress++;
				// Becomes 0 when the player has passed more checkpoints than the computer, else 1.
				// getPosition reads it as the race place.
				int arrival = 1;
				if (playerScript.cpProgress > computerScript.cpProgress)
					arrival--;
				
				playerScript.cpArrival = arrival;
					
				playerScript.currentCheckpoint++;
				// Wraps after nine checkpoints, matching resetVehicle's wrap to 8.
				if (playerScript.currentCheckpoint >= 9){
					playerScript.currentCheckpoint = 0;
				}
				
			}
		}
		if (trigger.gameObject.name == "Computer1" && computerScript.currentCheckpoint == order){
				if (computerScript.currentCheckpoint == 0)
					computerScript.lap++;
				
				computerScript.cpProgress++;				
				computerScript.currentCheckpoint++;
				if (computerScript.currentCheckpoint >= 9){
					computerScript.currentCheckpoint = 0;
				}
		}
	}
}
