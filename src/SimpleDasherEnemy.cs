/*
 * Moves an enemy in sharp dashes toward the ball. Every moveDuration seconds it picks a new
 * heading, snapped to one of `directions` evenly spaced directions, at maxVelocity. It only gets
 * steering force during the first tenth of each dash; for the rest, exponential drag slows it,
 * giving a burst-and-glide motion. Once the player and the ball are both more than 1 unit above
 * it, or either is missing, it is marked dead, adds 5 to the combo multiplier, and dashes straight
 * down. Each step ends with AvoidFellowEnemies and the base update.
 */
using System.Linq;
using UnityEngine;

public class SimpleDasherEnemy : Enemy
{
    public GameObject debugHint;
    Vector2 desiredDirection = new Vector2(0.0f, 0.0f);
    public int directions = 8;
    public const float moveDuration = 1.0f;
    public const float minVelocity = 0.0f;
    public const float maxVelocity = 14.0f;
    public const float dragMultiplier = 3f;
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
            // A missing ball or player also counts as passed, so the later ball lookups never run
            // without a ball.
            if(!gameManager.activeBall || !gameManager.activePlayer || (gameManager.activePlayer.transform.position.y > transform.position.y + 1.0f && gameManager.activeBall.transform.position.y > transform.position.y + 1.0f))
            {
                isDead = true;
                gameManager.AddComboMultiplier(5);
            }
        }

        // The timer starts at zero, so the very first step already picks a dash.
        timeUntilNextMove -= Time.fixedDeltaTime;
        if(timeUntilNextMove <= 0.0f)
        {
            timeUntilNextMove = moveDuration;
            if(isDead)
            {
                desiredDirection = new Vector2(0.0f, -1.0f);
                desiredVelocity = maxVelocity;
            }
            else
            {
                float distance = (transform.position - gameManager.activeBall.transform.position).magnitude;
                float timeToBall = 0.1f + distance * 0.15f;
                Vector2 ballPosition = gameManager.activeBall.GetComponent<BallController>().GetPredictedPosition(timeToBall);

                // A random blend weight between 0.25 and 0.75 varies each approach.
                float factor = 0.25f + Random.value * 0.5f;
                // Blends the ball with a point at the ball's x, at least 2 above the ball and no
                // lower than the enemy. With factor 0.5, the ball at (4,0) and the enemy at y 5,
                // this gives (4,0)·0.5 + (4,5)·0.5 = (4,2.5).
                Vector2 newTarget = ballPosition * factor + new Vector2(ballPosition.x, Mathf.Max(transform.position.y, ballPosition.y + 2.0f)) * (1.0f - factor);

                debugHint.transform.position = newTarget;

                Vector2 movement = newTarget - (Vector2)transform.position;
                desiredDirection = movement.normalized;
                
                desiredDirection = PhysicsUtils.GetQuantizedDirection(desiredDirection, 1.0f, directions);
                desiredVelocity = maxVelocity;
            }
        }

        // Steering is allowed only in the first 10% of a dash (0.1 s of 1.0 s), at a limit of 140;
        // otherwise the limit is 0 and only drag acts.
        float maxChange = ((1.0f - timeUntilNextMove/moveDuration) < 0.1f ? 140 : 0);
        // Drag is applied before steering, so the fresh dash velocity isn't damped in the same
        // step.
        Vector2 newVelocity = PhysicsUtils.CalculateDraggedMovement(GetComponent<Rigidbody2D>().velocity, dragMultiplier, PhysicsUtils.DragMode.Exponential, Time.fixedDeltaTime);
        newVelocity = PhysicsUtils.CalculatePhysicsMotion(newVelocity, desiredDirection * desiredVelocity, maxChange, Time.fixedDeltaTime);

        GetComponent<Rigidbody2D>().velocity = newVelocity;

        AvoidFellowEnemies();

        base.FixedUpdate();
    }
}
