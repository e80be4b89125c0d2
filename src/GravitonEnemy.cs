/*
 * Chases the ball's predicted position with a constant force and a slight upward bias. Once its
 * 7-second life is over and no ball is active, it gives up and sinks for good.
 */
using UnityEngine;

public class GravitonEnemy : Enemy
{
    public const float force = 900;

    public const float lifeSpan = 7;
    private float spawnTime;
    private bool isDead = false;
    
    private void Start()
    {
        spawnTime = gameManager.gameTime;
    }

    private void FixedUpdate()
    {
        Vector2 desiredDirection = Vector2.zero;

        if (!isDead && gameManager.gameTime > spawnTime + lifeSpan)
        {
            if (!gameManager.activeBall)
            {
                isDead = true;
            }
        }
        
        if (!isDead)
        {
            if (gameManager.activeBall)
            {
                // Assumes a closing speed of 4: a ball 8 units away is targeted 2 s ahead on its
                // path.
                float timeToBall = (gameManager.activeBall.transform.position - transform.position).magnitude / 4;
                Vector2 differenceVector = gameManager.activeBall.GetComponent<BallController>().GetPredictedPosition(timeToBall) - (Vector2) transform.position;
                desiredDirection = differenceVector.normalized;
            }
        }
        else
        {
            desiredDirection = Vector2.down;
        }

        // When dead, the net direction is 0.75 downward.
        GetComponent<Rigidbody2D>().AddForce((desiredDirection + Vector2.up * 0.25f) * force * Time.fixedDeltaTime);
        
        AvoidFellowEnemies();
        
        base.FixedUpdate();
    }
}
