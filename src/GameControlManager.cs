using UnityEngine;

/// <summary>
/// Shared state between the game and the car's physics. The physics fills carValues every frame
/// and reads the requests: Explode kicks the car by that strength, Reset puts it back on its wheels
/// at carValues.position and eulerRotation, Restart starts it afresh; Paused holds it still.
/// </summary>
public class GameControlManager
{
	public class CarValues
	{
		public Vector3 position;
		public Vector3 eulerRotation;
		public bool offGround = false;
		public float totalSpeed = 0.0f;
		public float forwardsSpeed = 0.0f;
		//1 when the car is upright, -1 upside down
		public float uprightLevel = 1.0f;
		public int wheelsOnGround = 4;
		public bool skidding = false;
		public bool isChallenge = false;
	}
	
	public static CarValues carValues = new CarValues();
	
	public static int Explode = 0;
	public static bool Paused = false;
	public static bool Reset = false;
	public static bool Restart = false;
}
