/*
 * Moves an enemy at the fixed velocity desiredMovement: the velocity is set at Start and, after
 * any knock, eased back toward it each physics step through CalculatePhysicsMotion with a change
 * limit of 5. Once the player and the ball are both more than 3 units above it, it adds 1 to the
 * combo multiplier a single time; this does not change its motion.
 */
using UnityEngine;

public class ProjectileEnemy : Enemy
{
    public Vector2 desiredMovement;
    /// <summary>
    /// Only guards the one-time combo bonus.
    /// </summary>
    bool isDead = false;

    void Start()
    {
        GetComponent<Rigidbody2D>().velocity = desiredMovement;
    }

    void FixedUpdate()
    {
        if(!gameManager.activeBall || !gameManager.activePlayer) return;
        if(!isDead && gameManager.activePlayer.transform.position.y > transform.position.y + 3.0f && gameManager.activeBall.transform.position.y > transform.position.y + 3.0f)
        {
            isDead = true;
            gameManager.AddComboMultiplier(1);
        }

        float maxChangeMPS = 5.0f;
        GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculatePhysicsMotion(GetComponent<Rigidbody2D>().velocity, desiredMovement, maxChangeMPS, Time.fixedDeltaTime);

        base.FixedUpdate();
    }
}
