/*
 * Drives an enemy that hovers around a drifting home point and is pulled toward the ball when it
 * gets close. Each physics step it first checks whether the active player and the ball are both
 * more than 3 units above it. If so, it marks itself dead once, adds 1 to the combo multiplier,
 * and from then on only sinks. Otherwise centerPoint slides toward a spot 5 units above the
 * predicted ball, and the home target is blended toward the ball inside influenceDistance. A
 * fixed-size force then pushes the body toward the target before the base step runs.
 */
using UnityEngine;

public class HomeboundEnemy : Enemy
{
    public GameObject debugHint;
    /// <summary>
    /// Fixed in Start as the offset from centerPoint, so the home spot moves with centerPoint from
    /// then on.
    /// </summary>
    public Vector2 homePositionRelative;
    public Vector2 centerPoint;

    public const float influenceDistance = 7.0f;
    public const float power = 500.0f;
    public const float maxHomeMovementHorizontalMPS = 6.0f;
    public const float maxHomeMovementVerticalMPS = 2.0f;

    bool isDead = false;

    void Start()
    {
        debugHint.SetActive(false);
        homePositionRelative = (Vector2)transform.position - centerPoint;
    }

    void FixedUpdate()
    {
        if(!gameManager.activeBall || !gameManager.activePlayer) return;
        // The isDead flag makes the combo bonus count only on the first step the enemy is passed.
        if(!isDead && gameManager.activePlayer.transform.position.y > transform.position.y + 3.0f && gameManager.activeBall.transform.position.y > transform.position.y + 3.0f)
        {
            isDead = true;
            gameManager.AddComboMultiplier(1);
        }

        Vector2 targetPosition = centerPoint + homePositionRelative;
        if(isDead)
        {
            // While dead, the target is always one unit below the current position, so the force
            // points straight down.
            targetPosition = (Vector2)transform.position + new Vector2(0.0f, -1.0f);
        }
        else
        {
            float distance = (targetPosition - (Vector2)gameManager.activeBall.transform.position).magnitude;
            // The lookahead grows with distance: a ball 10 units away gives 0.1 + 1.5 = 1.6 s.
            float timeToBall = 0.1f + distance * 0.15f;
            Vector2 ballPosition = gameManager.activeBall.GetComponent<BallController>().GetPredictedPosition(timeToBall);

            Vector2 relativeBallPosition = ballPosition + new Vector2(0.0f, 5.0f) - centerPoint;

            // The component-wise product keeps only the x part.
            Vector2 velocityHorizontal = relativeBallPosition * new Vector2(1.0f, 0.0f);
            // Offsets under 10 units are ignored, so the center only drifts when the ball is far
            // off to one side; the drift is then capped at 6 units/s horizontally and 2
            // vertically.
            if(velocityHorizontal.magnitude < 10.0f)
            {
                velocityHorizontal = Vector2.zero;
            }
            centerPoint += Vector2.ClampMagnitude(velocityHorizontal, maxHomeMovementHorizontalMPS) * Time.fixedDeltaTime;

            Vector2 velocityVertical = relativeBallPosition * new Vector2(0.0f, 1.0f);
            if(velocityVertical.magnitude < 10.0f)
            {
                velocityVertical = Vector2.zero;
            }
            centerPoint += Vector2.ClampMagnitude(velocityVertical, maxHomeMovementVerticalMPS) * Time.fixedDeltaTime;

            if(distance < influenceDistance)
            {
                // factor runs from 1 right at the ball to 0 at the edge, e.g. half distance gives
                // about 0.41, so closer means more pull toward the ball.
                float factor = 1.0f - Mathf.Pow(distance/influenceDistance, 0.75f);
                targetPosition = ballPosition * factor + targetPosition * (1.0f - factor);
            }
        }

        debugHint.transform.position = targetPosition;
        Vector2 movement = targetPosition - (Vector2)transform.position;
        // Normalizing makes the force size independent of distance: power times fixedDeltaTime,
        // e.g. 500 × 0.02 = 10 at a 0.02 s step.
        GetComponent<Rigidbody2D>().AddForce(movement.normalized * Time.fixedDeltaTime * power);

        base.FixedUpdate();
    }
}
