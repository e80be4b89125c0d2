/*
 * Moves an enemy toward the ball in short re-aimed steps. While alive, it re-aims every
 * moveDuration seconds, snaps the heading to one of `directions` evenly spaced directions, and
 * sets a speed proportional to its distance from the target, capped at maxVelocity. Unlike the
 * dasher it steers on every step with maxChangeMPS, after applying exponential drag. Once the
 * player and the ball are both more than 1 unit above it, or either is missing, it adds 5 to the
 * combo multiplier once and heads straight down.
 */
using System.Linq;
using UnityEngine;

public class SimpleSeekerEnemy : Enemy
{
    public GameObject debugHint;
    Vector2 desiredDirection = new Vector2(0.0f, 0.0f);
    public int directions = 8;
    public const float moveDuration = 0.5f;
    public const float minVelocity = 0.0f;
    public const float maxVelocity = 7.0f;
    public const float maxChangeMPS = 20.0f;
    public const float dragMultiplier = 2f;
    const float distanceToVelocityFactor = 5.0f;

    float timeUntilNextMove;
    float desiredVelocity;
    bool isDead = false;

    void Start()
    {
        debugHint.SetActive(false);
    }

    void FixedUpdate()
    {
        if(!isDead)
        {
            if(!gameManager.activeBall || !gameManager.activePlayer || (gameManager.activePlayer.transform.position.y > transform.position.y + 1.0f && gameManager.activeBall.transform.position.y > transform.position.y + 1.0f))
            {
                isDead = true;
                gameManager.AddComboMultiplier(5);
            }
        }

        // The dead heading is set on every step, not just at a re-aim, so the switch is immediate.
        if(isDead)
        {
            desiredDirection = new Vector2(0.0f, -1.0f);
            desiredVelocity = maxVelocity;
        }
        else
        {
            // The timer only runs while alive, and it starts at zero, so the first living step
            // re-aims at once.
            timeUntilNextMove -= Time.fixedDeltaTime;
            if(timeUntilNextMove <= 0.0f)
            {
                timeUntilNextMove = moveDuration;

                float distance = (transform.position - gameManager.activeBall.transform.position).magnitude;
                float timeToBall = 0.1f + distance * 0.15f;
                Vector2 ballPosition = gameManager.activeBall.GetComponent<BallController>().GetPredictedPosition(timeToBall);

                float factor = 0.25f + Random.value * 0.5f;
                // Same target blend as the dasher: between the ball and a point at least 2 above
                // it and no lower than this enemy.
                Vector2 newTarget = ballPosition * factor + new Vector2(ballPosition.x, Mathf.Max(transform.position.y, ballPosition.y + 2.0f)) * (1.0f - factor);

                debugHint.transform.position = newTarget;

                Vector2 movement = newTarget - (Vector2)transform.position;
                desiredDirection = movement.normalized;
                
                desiredDirection = PhysicsUtils.GetQuantizedDirection(desiredDirection, 1.0f, directions);
                // Speed is 5 per unit of distance, clamped to 0–7: a target 1 unit away gives 5,
                // and 2 units gives 7.
                desiredVelocity = Mathf.Clamp(movement.magnitude * distanceToVelocityFactor, minVelocity, maxVelocity);
            }
        }

        // Drag first, then steering toward the desired velocity with a 20 change limit.
        Vector2 newVelocity = PhysicsUtils.CalculateDraggedMovement(GetComponent<Rigidbody2D>().velocity, dragMultiplier, PhysicsUtils.DragMode.Exponential, Time.fixedDeltaTime);
        newVelocity = PhysicsUtils.CalculatePhysicsMotion(newVelocity, desiredDirection * desiredVelocity, maxChangeMPS, Time.fixedDeltaTime);

        GetComponent<Rigidbody2D>().velocity = newVelocity;

        AvoidFellowEnemies();

        base.FixedUpdate();
    }
}
