/*
 * Base for enemies. The fixed step removes an enemy once both the active player and the ball are
 * over 15 units above it. AvoidFellowEnemies pushes it away from nearby objects in the enemy
 * container.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [HideInInspector] public GameManager gameManager;

    protected void FixedUpdate()
    {
        // Skipped while either one is missing.
        if (gameManager.activePlayer && gameManager.activeBall)
        {
            if (gameManager.activePlayer.transform.position.y > transform.position.y + 15 && gameManager.activeBall.transform.position.y > transform.position.y + 15)
            {
                Destroy(gameObject);
            }   
        }
    }
    
    protected void AvoidFellowEnemies()
    {
        float enemyAvoidanceRange = 6;
        float enemyAvoidanceForce = 1000 * 0.6f * GetComponent<Rigidbody2D>().mass;
        for (int enemyCount = gameManager.enemyContainer.transform.childCount, i = 0; i < enemyCount; i++)
        {
            GameObject otherEnemy = gameManager.enemyContainer.transform.GetChild(i).gameObject;
            if (otherEnemy == gameObject) continue;

            Vector2 deltaPos = transform.position - otherEnemy.transform.position;
            Vector2 forceDirection = deltaPos.normalized;
            // The push falls off linearly to zero at 6 units, so at 3 units it is half strength.
            forceDirection *= (1 - Mathf.Clamp01(deltaPos.magnitude / enemyAvoidanceRange));
            GetComponent<Rigidbody2D>().AddForce(forceDirection * enemyAvoidanceForce * Time.fixedDeltaTime);
        }
    }
}
