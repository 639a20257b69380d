using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test builds the example's race scene and calls the scripts as the engine does.
public class RaceTests {
	static void Run(Race race, float seconds){
		// At 0.02 s a frame, 1.5 s gives 75 frames; rounding keeps a float quotient just off a
		// whole number from adding or dropping a frame.
		for (int i = 0; i < Math.Round(seconds / Race.FrameTime); i++)
			race.Frame();
	}

	static void RunUntil(Race race, Func<bool> done){
		// The cap of 10000 frames, 200 s of game time, makes a condition that never comes true
		// fail the assert instead of hanging.
		for (int i = 0; i < 10000 && !done(); i++)
			race.Frame();
		Assert.True(done());
	}

	static void SetRpm(GameObject car, float rpm){
		// This stands in for Race.Move, which otherwise sets each wheel's rpm from the car's
		// speed.
		foreach (WheelCollider wheel in car.GetComponentsInChildren(typeof(WheelCollider)))
			wheel.rpm = rpm;
	}

	static Color Lights(Race race){
		// The Lights object has no Renderer of its own, so index 2 is the renderer on Light2, the
		// last of the three made in Build.
		return ((Renderer)race.lights.GetComponentsInChildren(typeof(Renderer))[2]).material.color;
	}

	[Fact]
	public void CheckpointsCountInOrderAndCheckpoint0MakesALap(){
		Race race = Race.Build(false);
		PlayerCar p = race.playerCar;
		// Checkpoint 5 out of order and the second crossing of 0 are expected to change nothing,
		// so the tuple below is what one crossing of 0 gives.
		race.Cross(5, race.playerCollider);
		race.Cross(0, race.playerCollider);
		race.Cross(0, race.playerCollider);
		Assert.Equal((1, 1, 1), (p.lap, p.currentCheckpoint, p.cpProgress));
		for (int i = 1; i < 9; i++)
			race.Cross(i, race.playerCollider);
		race.Cross(0, race.playerCollider);
		Assert.Equal((2, 1, 10), (p.lap, p.currentCheckpoint, p.cpProgress));

		// The computer's crossings are counted on its own script; checkpoint 2 out of order does
		// not count, and the player's progress stays at 10.
		race.Cross(0, race.computerCollider);
		race.Cross(2, race.computerCollider);
		ComputerCar c = race.computerCar;
		Assert.Equal((1, 1, 1), (c.lap, c.currentCheckpoint, c.cpProgress));
		Assert.Equal(10, p.cpProgress);
	}

	[Fact]
	public void PositionIsWhetherThePlayerLedAtItsLastCheckpoint(){
		Race race = Race.Build(false);
		race.Cross(0, race.playerCollider);
		race.playerCar.getPosition();
		Assert.Equal(0, race.playerCar.position);
		// The computer reaches checkpoint 1 before the player, so position 1 means the computer
		// led when the player last crossed.
		race.Cross(0, race.computerCollider);
		race.Cross(1, race.computerCollider);
		race.Cross(1, race.playerCollider);
		race.playerCar.getPosition();
		Assert.Equal(1, race.playerCar.position);
	}

	[Fact]
	public void BothCarsShiftUpAboveMaxRpmAndDownBelowMinRpm(){
		Race race = Race.Build(false);
		// Play is set directly, skipping the countdown.
		race.playerCar.play = true;
		foreach ((GameObject car, Func<int> gear) in new (GameObject, Func<int>)[] { (race.player, () => race.playerCar.CurrentGear), (race.computer, () => race.computerCar.CurrentGear) }){
			// 700 rpm x 5 = 3500: the first ratio under 3000 is 4.
			SetRpm(car, 700);
			car.SendMessage("Update");
			Assert.Equal(1, gear());
			// 240 rpm x 4 = 960: the last ratio over 1000 is 5.
			SetRpm(car, 240);
			car.SendMessage("Update");
			Assert.Equal(0, gear());
		}
	}

	[Fact]
	public void PlayerDrivesFromTheInputAxesAndEscapeQuits(){
		Race race = Race.Build(false);
		PlayerCar p = race.playerCar;
		p.play = true;
		Input.axes["Vertical"] = 1;
		Input.axes["Horizontal"] = 0.5f;
		SetRpm(race.player, 100);
		race.player.SendMessage("Update");
		Assert.Equal((120f, 120f, 2.5f), (p.RearLeftWheel.motorTorque, p.RearRightWheel.motorTorque, p.FrontLeftWheel.steerAngle));
		// Expected pitch is rpm times the first ratio over 3000 plus 0.5: 100 x 5 / 3000 + 0.5,
		// about 0.667.
		Assert.Equal(100 * 5 / 3000f + 0.5f, p.audio.pitch, 4);

		// The car now goes backward at 5 in its own frame; with the same Horizontal 0.5 the steer
		// angle is expected to be 4, and at 2000 rpm the pitch is expected to stop at 2.
		p.rigidbody.velocity = race.player.transform.rotation * new Vector3(0, 0, -5);
		SetRpm(race.player, 2000);
		race.player.SendMessage("Update");
		Assert.Equal(4, p.FrontRightWheel.steerAngle, 4);
		Assert.Equal(2, p.audio.pitch);
		Assert.False(Application.quitRequested);

		// Build cleared keysDown, so Escape counts only from here.
		Input.keysDown.Add(KeyCode.Escape);
		race.player.SendMessage("Update");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ComputerCarDrivesTowardItsWaypointsAndIsPutBackWhenStuck(){
		Race race = Race.Build(false);
		race.playerCar.play = true;
		ComputerCar c = race.computerCar;
		Transform car = race.computer.transform;
		Transform[] waypoints = race.waypoints.children.Select(o => o.transform).ToArray();
		// Below speed 5, 1 s after Start (then 2 s), the car is put 1 above the previous waypoint, facing the next.
		car.position = Vector3.zero;
		// 45 updates at 0.02 s is 0.9 s, under the 1 s wait; 10 more reach 1.1 s.
		for (int i = 0; i < 45; i++)
			race.computer.SendMessage("Update");
		Assert.Equal(Vector3.zero, car.position);
		for (int i = 0; i < 10; i++)
			race.computer.SendMessage("Update");
		Assert.Equal(waypoints[59].position + Vector3.up, car.position);
		// Waypoint 0 lies straight ahead of the car, which is what facing the next waypoint means
		// here.
		Assert.Equal(0, car.InverseTransformPoint(waypoints[0].position).x, 3);

		car.rotation = Quaternion.identity;
		// Waypoint 0 at (2.8, 0, 9.6) from the car: steer 0.28, torque 0.96 - 0.28.
		car.position = waypoints[0].position - new Vector3(2.8f, 0, 9.6f);
		race.computer.SendMessage("Update");
		// 3.08 is the sideways fraction times 11; the torque is 120 x (0.96 - 0.28) = 81.6.
		Assert.Equal(11 * 0.28f, c.FrontLeftWheel.steerAngle, 4);
		Assert.Equal(120 * 0.68f, c.FrontRightWheel.motorTorque, 3);
		// More than half to the side: no torque.
		car.position = waypoints[0].position - new Vector3(-6, 0, 8);
		race.computer.SendMessage("Update");
		// The offset is 10 long and 0.6 of it is sideways: steer 11 x -0.6 = -6.6, and 0.6 is over
		// half, so the torque is 0.
		Assert.Equal((-6.6f, 0f), ((float)Math.Round(c.FrontLeftWheel.steerAngle, 4), c.FrontLeftWheel.motorTorque));

		// Within 1.5 of each waypoint in turn; fast (80) on the way to waypoint 16.
		float[] torque = new float[21];
		for (int i = 0; i < 21; i++){
			car.rotation = waypoints[i].rotation;
			// The car stands 1 behind each waypoint along the track, facing the way the track
			// runs.
			car.position = waypoints[i].position - waypoints[i].rotation * new Vector3(0, 0, 1);
			c.rigidbody.velocity = car.rotation * new Vector3(0, 0, i == 15 ? 80 : 50);
			race.computer.SendMessage("Update");
			torque[i] = (float)Math.Round(c.FrontLeftWheel.motorTorque, 2);
		}
		Assert.Equal(new float[] { 120, 72, -20, 72, 72, 120 }, new[] { torque[13], torque[14], torque[15], torque[16], torque[19], torque[20] });
	}

	[Fact]
	public void AntiRollPushesAnAxleTowardEqualTravelAndNotAnAirborneWheel(){
		Race race = Race.Build(false);
		PlayerCar p = race.playerCar;
		// The wheels stand at 0.5, with radius 0.4 and suspension 0.2.
		p.FrontLeftWheel.transform.position += Vector3.up * -0.06f;
		// The front-left wheel drops to 0.44 and the front-right rises to 0.52; the rear wheels
		// stay at 0.5.
		p.FrontRightWheel.transform.position += Vector3.up * 0.02f;
		race.player.SendMessage("FixedUpdate");
		// Travel 0.2 and 0.6: (0.2 - 0.6) x 5000; the rear axle is level.
		var forces = p.rigidbody.forces;
		Assert.Equal(new[] { 2000f, -2000f, 0, 0 }, forces.Select(f => (float)Math.Round(f.force.y, 1)));
		// Forces come left wheel first, then right, each at its wheel's position.
		Assert.Equal(p.FrontRightWheel.transform.position, forces[1].position);

		forces.Clear();
		// The right wheel's centre is now at 1.02, above radius plus suspension (0.6), so
		// GetGroundHit returns false and only the left wheel gets a force.
		p.FrontRightWheel.transform.position += Vector3.up * 0.5f;
		race.player.SendMessage("FixedUpdate");
		Assert.Equal(new[] { 4000f, 0, 0 }, forces.Select(f => (float)Math.Round(f.force.y, 1)));
		Assert.Equal(p.FrontLeftWheel.transform.position, forces[0].position);
	}

	[Fact]
	public void ResetVehicleMovesTheCarBelowTheCheckpointBeforeTheExpectedOne(){
		Race race = Race.Build(false);
		Transform[] checkpoints = race.checkpoints.children.Select(o => o.transform).ToArray();
		race.playerCar.resetVehicle();
		// Checkpoint 0 is expected first, so the one before wraps round to 8; Build lifted the
		// checkpoints by 10, and the car goes back to the ground under them.
		Assert.Equal(checkpoints[8].position - Vector3.up * 10, race.player.transform.position);
		Assert.Equal(checkpoints[8].rotation, race.player.transform.rotation);
		race.playerCar.currentCheckpoint = 3;
		race.playerCar.resetVehicle();
		Assert.Equal(checkpoints[2].position - Vector3.up * 10, race.player.transform.position);
	}

	[Fact]
	public void WaypointGizmosDrawASphereForEachTransform(){
		Race race = Race.Build(false);
		race.waypoints.SendMessage("OnDrawGizmos");
		// GetComponentsInChildren returns the Waypoints object's own Transform first, then its 60
		// children, so there are 61 spheres and sphere 60 is waypoint 59's.
		Assert.Equal(61, Gizmos.spheres.Count);
		Assert.All(Gizmos.spheres, s => Assert.Equal(5, s.radius));
		Assert.Equal(race.waypoints.children[59].transform.position, Gizmos.spheres[60].center);
	}

	[Fact]
	public void ThePlayButtonStartsTheCountdownAndThenTheRace(){
		Race race = Race.Build(false);
		PlayerCar p = race.playerCar;
		Input.axes["Vertical"] = 1;
		Run(race, 1);
		Assert.Equal((0f, 0f), (p.RearLeftWheel.motorTorque, race.computerCar.FrontLeftWheel.motorTorque));
		Assert.True(p.audio.mute);
		Assert.StartsWith("Lap 0/3", GUI.labels[0]);

		// Frame's OnGUI finds the pointer in playRect and starts countdown 3; clearing the pointer
		// stops it counting as held in later frames.
		race.Press(p.playTexture);
		race.Frame();
		GUI.pointer = null;
		Run(race, 1.5f);
		// After 1.5 s of countdown the light is yellow and no torque is applied; after 2.5 s it is
		// green, and after 3.5 s both cars drive.
		Assert.Equal(Color.yellow, Lights(race));
		Assert.Equal(0f, p.RearLeftWheel.motorTorque);
		Run(race, 1);
		Assert.Equal(Color.green, Lights(race));
		Run(race, 1);
		Assert.True(p.RearLeftWheel.motorTorque > 0 && race.computerCar.FrontLeftWheel.motorTorque > 0);
		Assert.False(p.audio.mute);
	}

	[Fact]
	public void OnAndroidTheOnScreenControlsDrive(){
		Race race = Race.Build(true);
		PlayerCar p = race.playerCar;
		p.play = true;
		// This frame's OnGUI fills GUI.buttons, which Press searches for each control's rect.
		race.Frame();
		(Texture control, float torque, float steer)[] cases = { (p.gasTexture, 120, 0), (p.brakeTexture, -120, 0), (p.leftTexture, 0, -5), (p.rightTexture, 0, 5), (null, 0, 0) };
		foreach ((Texture control, float torque, float steer) in cases){
			GUI.pointer = null;
			if (control != null)
				race.Press(control);
			// OnGUI runs before Update, so throttle, brake and turnRate come from the pointer
			// before the car reads them.
			race.player.SendMessage("OnGUI");
			race.player.SendMessage("Update");
			Assert.Equal((torque, steer), (p.RearLeftWheel.motorTorque, p.FrontLeftWheel.steerAngle));
		}
	}

	[Fact]
	public void ARaceEndsWithItsPlaceShownThenEverythingIsResetForTheNext(){
		Race race = Race.Build(true);
		PlayerCar p = race.playerCar;
		race.Frame();
		for (int round = 1; round <= 2; round++){
			race.Press(p.playTexture);
			race.Frame();
			// The pointer moves onto the gas control for the rest of the round, which also takes
			// it off the play button.
			race.Press(p.gasTexture);
			RunUntil(race, () => race.goText.enabled);
			Assert.Equal(3, p.lap);
			Assert.Contains(race.goText.text, new[] { "1st place", "2nd place" });
			Assert.Equal(1, race.goText.color.a);
			Run(race, 1.5f);
			// Over 1.5 s of frames the game-over text's alpha is expected to fall from 1 to 0.75.
			Assert.Equal(0.75f, race.goText.color.a, 2);

			RunUntil(race, () => !p.play);
			Assert.False(race.goText.enabled);
			Assert.Equal((0, 0, 0, 0), (p.lap, p.cpProgress, race.computerCar.lap, race.computerCar.cpProgress));
			Assert.True(race.computerCar.rigidbody.isKinematic);
			// At checkpoint 8, give or take the frame's move.
			Vector3 fromCheckpoint8 = race.player.transform.position - (race.checkpoints.children[8].transform.position - Vector3.up * 10);
			Assert.True(fromCheckpoint8.magnitude < 2);
			// One interstitial is asked for in each round, so the count equals the round number.
			Assert.Equal(round, race.adMob.interstitialsAsked);
		}
	}
}
