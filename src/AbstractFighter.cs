/*
 * Inspector-tunable fighter movement values: cruise speed, acceleration, braking, pitch and roll
 * rates.
 */
using UnityEngine;

public class AbstractFighter : MonoBehaviour
{
	internal float NormalSpeed = 30;
	public float Acceleration = 100;
	public float BrakeAcc = 100;
	public float PitchChangeSpeed = 10;
	public float RollChangeSpeed = 10;
}
