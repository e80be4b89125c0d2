/*
 * Runs the human-controlled player: each physics step it chases the ball's predicted position and,
 * when touching the ball, either dribbles or passes. Update only latches a pass request, because a
 * button-up is reported for a single frame and FixedUpdate may not run in that frame. Speed
 * depends on PlayerConstants and on whether sprint is held. Steering, drag and the touch response
 * each overwrite the Rigidbody2D velocity in a fixed order. A touch needs the ball to overlap the
 * player and touchCooldownTime to have passed since the last touch. A pass hands control to a
 * support player through the game manager.
 */
using System.Linq;
using UnityEngine;

public class PlayerUserController : MonoBehaviour
{
	[HideInInspector]
	public GameManager gameManager;

	[HideInInspector]
	public PlayerConstants playerConstants;

	[HideInInspector]
	public GameObject debugHint;

	const float touchCooldownTime = 0.35f;

	/// <summary>
	/// Recomputed every physics step; the value is only read here to predict the ball position.
	/// </summary>
	public float timeToBall;
	const float passVelocity = 20.0f;
	/// <summary>
	/// Stays set until a touch uses it, so releasing the button while far from the ball passes on
	/// the next contact.
	/// </summary>
	bool cuePass = false;

	/// <summary>
	/// Starts far in the past so the cooldown never blocks the first touch.
	/// </summary>
	float lastTouchTime = -100.0f;

	// Start is called before the first frame update
	void Start()
	{
		debugHint = transform.Find("DebugHint").gameObject;
		debugHint.SetActive(false);
	}

	void Update()
	{
		if(Input.GetButtonUp("Fire1") || (gameManager.virtualJoystickButton2 && gameManager.virtualJoystickButton2.isReleased))
		{
			cuePass = true;
		}
	}

	void FixedUpdate()
	{
		if(!gameManager.activeBall) return;

		float ballRadius = gameManager.activeBall.GetComponent<CircleCollider2D>().radius;
		float playerRadius = GetComponent<CircleCollider2D>().radius;
		float combinedRadius = ballRadius + playerRadius;

		Vector2 myVelocity = GetComponent<Rigidbody2D>().velocity;
		Vector2 myDirection = myVelocity.normalized;

		Vector2 inputDirection = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		if(gameManager.virtualJoystickDpad)
		{
			inputDirection += gameManager.virtualJoystickDpad.inputDirection;
		}
		// Input below 0.25 counts as none and falls back to the current motion direction, which is
		// zero when the player stands still.
		if (inputDirection.magnitude > 0.25f)
		{
			inputDirection.Normalize();
		}
		else
		{
			inputDirection = myDirection;
		}

		// This fallback runs after inputDirection is chosen, so inputDirection can still be zero;
		// the touch condition checks for that.
		if (myDirection == Vector2.zero)
		{
			myDirection = Vector2.up;
		}

		bool sprinting = Input.GetButton("Fire2") || Input.GetButton("Sprint");

		if(gameManager.virtualJoystickButton1)
		{
			sprinting |= gameManager.virtualJoystickButton1.isPressed;
		}

		Vector2 attitudeTowardBall = gameManager.activeBall.transform.position - transform.position;
		float distanceToBall = attitudeTowardBall.magnitude;

		// The fourth power keeps the factor small unless the input points almost at the ball: 60°
		// off gives 0.5^4 = 0.0625, and pointing away gives 0.
		float ballHuggingFactor = Mathf.Pow(Mathf.Max(0.0f, Vector2.Dot(attitudeTowardBall.normalized, inputDirection)), 4.0f);

		// Makes up the difference between sprinting/not sprinting with their desired position relative to the ball
		float positionLeniency = 0.10f * ballHuggingFactor;

		float velocity;
		// Within reach of the ball the sprint button sets the speed; farther away the player
		// always sprints to catch up.
		if (distanceToBall <= combinedRadius + positionLeniency)
		{
			velocity = sprinting ? playerConstants.sprintVelocity : playerConstants.walkVelocity;
		}
		else
		{
			velocity = playerConstants.sprintVelocity;
		}

		// The player heads for where the ball will be once the player can get there, not where it
		// is now.
		timeToBall = FootballUtils.GetTimeNeededToGetToBall(gameObject, gameManager.activeBall, playerConstants);
		Vector2 desiredPosition = gameManager.activeBall.GetComponent<BallController>().GetPredictedPosition(timeToBall);
		debugHint.transform.position = desiredPosition;

		Vector2 relativeDesiredPosition = desiredPosition - (Vector2)transform.position;
		Vector2 desiredDirection = relativeDesiredPosition.normalized;

		GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculatePhysicsMotion(GetComponent<Rigidbody2D>().velocity, desiredDirection * velocity, playerConstants.maxChangeMPS, Time.fixedDeltaTime);

		GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculateDraggedMovement(GetComponent<Rigidbody2D>().velocity, playerConstants.dragCoefficient_exponential, PhysicsUtils.DragMode.Exponential, Time.fixedDeltaTime);
		GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculateDraggedMovement(GetComponent<Rigidbody2D>().velocity, playerConstants.dragCoefficient_linear, PhysicsUtils.DragMode.Linear, Time.fixedDeltaTime);

		// Contact uses the plain combined radius, without the leniency used for speed.
		if(distanceToBall < combinedRadius && inputDirection != Vector2.zero && (lastTouchTime + touchCooldownTime < gameManager.gameTime))
		{
			Vector2 realInputDirection = inputDirection;

			if(cuePass)
			{
				gameManager.activeBall.GetComponent<BallController>().SetMotion(realInputDirection * passVelocity, removeCurrentMotion:true);
				// The player recoils, keeping 80% of its velocity plus 5 units/s opposite the
				// pass.
				GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity * 0.8f + (realInputDirection * -5.0f);
				// Works out to 2/3 × 0.5 ≈ 0.33.
				float volume = Mathf.Clamp01((2.0f/3.0f)) * 0.5f;
				gameManager.activeBall.GetComponent<BallController>().PlayPlayerPassSound(volume);
				gameManager.CashInCombo();

				// The side comes from the sign of the pass's x; exactly zero picks Right.
				gameManager.KillActivePlayerAndActivateSupportPlayer(realInputDirection.x < 0.0f ? GameManager.WhichSupportPlayer.Left : GameManager.WhichSupportPlayer.Right);

				cuePass = false;
			}
			else
			{
				Vector2 newInputDirection;
				Vector2 motion;
				if(sprinting)
				{
					// While sprinting, the dribble can only bend the current heading by one 16-way
					// step at most.
					realInputDirection = RestrictDirectionIntoClosestThree16WayOptions(realInputDirection, myDirection);
					newInputDirection = realInputDirection;
					// With the defaults the ball moves at 10 × 1.18 = 11.8 units/s.
					motion = newInputDirection * playerConstants.sprintVelocity * (1.0f + playerConstants.ballTouchWeight_sprint);
				}
				else
				{
					Vector2 quantizedInputDirection = PhysicsUtils.GetQuantizedDirection(realInputDirection, 1.0f, 8);
					float myDirectionInfluenceBase = 0.4f;
					// At full sprint speed the current heading gets 0.4 of the weight; at walking
					// speed 8 it gets 0.8 × 0.4 = 0.32.
					float myDirectionInfluence = Mathf.Min(1.0f, myVelocity.magnitude/playerConstants.sprintVelocity);
					myDirectionInfluence *= myDirectionInfluenceBase;
					Vector2 direction = quantizedInputDirection * (1.0f-myDirectionInfluence) + myDirection * myDirectionInfluence;
					direction.Normalize();
					float pathInfluenceBase = 0.5f;
					float pathDot = Vector2.Dot(myVelocity, direction);
					// Averages walkVelocity with the speed already along the new direction:
					// standing still gives 4, moving at 8 along it gives 8.
					float pathInfluence = playerConstants.walkVelocity * (1.0f-pathInfluenceBase) + pathDot * pathInfluenceBase;
					newInputDirection = direction;
					motion = newInputDirection * pathInfluence;
					motion *= 1.0f + playerConstants.ballTouchWeight_walk;

					float ballHuggingFactor2 = 1.0f - distanceToBall/combinedRadius;
					if (ballHuggingFactor2 > 0.0f)
					{
						// Deeper overlap adds more push along the raw input: at half the combined
						// radius the factor is 0.5, adding 1.25 units/s.
						motion += realInputDirection * ballHuggingFactor2 * 2.5f;
					}
				}

				gameManager.activeBall.GetComponent<BallController>().SetMotion(motion, removeCurrentMotion:true);
				GetComponent<Rigidbody2D>().velocity *= (1.0f - playerConstants.loseVelocityOnBallTouchFactor);
				gameManager.activeBall.GetComponent<BallController>().PlayPlayerTouchSound(0.1f);
			}

			gameManager.activeBall.GetComponent<BallController>().OnPlayerCollision();
			// Restarts the cooldown for both passes and dribbles.
			lastTouchTime = gameManager.gameTime;
		}
	}

	/// <summary>
	/// Clamps the turn from playerDirection to ±22.5° (1/16 of a circle), then rounds the resulting
	/// angle from up to the nearest of 16 evenly spaced headings. For a player heading straight up,
	/// an input 90° away is clamped to 22.5° and lands on the neighbouring slot on that side.
	/// </summary>
	Vector2 RestrictDirectionIntoClosestThree16WayOptions(Vector2 desiredDirection, Vector2 playerDirection)
	{
		float angleChangeLeniency = 0.125f * 0.5f;
		float offsetAngleRadians = Mathf.Clamp(Vector2.SignedAngle(playerDirection, desiredDirection)/360.0f * Mathf.PI * 2.0f, -angleChangeLeniency * 2.0f * Mathf.PI, angleChangeLeniency * 2.0f * Mathf.PI);
		float playerDirectionAngleRadians = Mathf.Round((Vector2.SignedAngle(Vector2.up, playerDirection)/360.0f * Mathf.PI * 2.0f + offsetAngleRadians) / (Mathf.PI * 2.0f) * 16.0f) / 16.0f * Mathf.PI * 2.0f;
		Vector2 restrictedDirection = PhysicsUtils.GetRotated(Vector2.up, playerDirectionAngleRadians);

		return restrictedDirection;
	}

}
