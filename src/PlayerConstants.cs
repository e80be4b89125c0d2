/*
 * Holds the tunable movement and ball-touch values shared by both player controllers; as a
 * ScriptableObject marked CreateAssetMenu, instances can be made as assets from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class PlayerConstants : ScriptableObject
{
	public float walkVelocity = 8.0f;
	public float sprintVelocity = 10.0f;
	public float maxChangeMPS = 18.0f;
	public float dragCoefficient_exponential = 1.2f;
	public float dragCoefficient_linear = 5.2f;
	public float ballTouchWeight_walk = 0.12f;
	public float ballTouchWeight_sprint = 0.18f;
	/// <summary>
	/// The fraction of the player's speed lost on each dribble touch: 0.1 keeps 90%.
	/// </summary>
	public float loseVelocityOnBallTouchFactor = 0.1f;
}
