/*
 * Estimates how many seconds a player needs to reach the ball by stepping time forward against the
 * ball's predicted path.
 */
using UnityEngine;

public class FootballUtils {
    public static float GetTimeNeededToGetToBall(GameObject player, GameObject ball, PlayerConstants playerConstants) {
        // Current velocity is capped at sprint speed; it carries the player at first, then gives
        // way to a growing reach.
        Vector2 playerVel = Vector2.ClampMagnitude(player.GetComponent<Rigidbody2D>().velocity, playerConstants.sprintVelocity);
        Vector2 playerPos = player.transform.position;
        float ballRadiusPLUSplayerRadius = ball.GetComponent<CircleCollider2D>().radius + player.GetComponent<CircleCollider2D>().radius;

        const float percentageOfDistanceRanByPlayerInSprint = 0.9f;
        float playerSpeed = playerConstants.sprintVelocity * percentageOfDistanceRanByPlayerInSprint;
        float presenceFactor;

        // Time over which the player switches from drifting to actively running, e.g. a
        // maxChangeMPS of 30 gives 0.5 seconds.
        float timeToBallPresence = 15f / playerConstants.maxChangeMPS;
        const float maxDeltaT = 0.08f;
        const float minDeltaT = 0.01f;
        float deltaT = minDeltaT;
        float tPositionPresence = 0f;
        float time = 0f;
        while (true) {
            Vector2 ballPos = ball.GetComponent<BallController>().GetPredictedPosition(tPositionPresence);

            float distance = (playerPos - ballPos).magnitude;
            // Step length is (distance - 2) * 0.01 kept between 0.01 and 0.08, e.g. distance 5
            // gives 0.03 and distance 20 gives 0.08, so steps shrink near the ball.
            deltaT = Mathf.Max(minDeltaT, Mathf.Min(maxDeltaT, (distance - 2) * 0.01f));

            presenceFactor = Mathf.Clamp(tPositionPresence / timeToBallPresence, 0f, 1f);
            // As presenceFactor rises from 0 to 1, drift with the current velocity fades and the
            // reach radius grows by 90% of sprint speed per second; the loop ends when the reach
            // covers the distance.
            playerPos += playerVel * deltaT * (1f - presenceFactor);
            ballRadiusPLUSplayerRadius += playerSpeed * deltaT * presenceFactor;
            if (distance <= ballRadiusPLUSplayerRadius) {
                time = tPositionPresence;
                break;
            }
            tPositionPresence += deltaT;
        }

        return time;
    }
}
