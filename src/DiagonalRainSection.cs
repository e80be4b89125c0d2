/*
 * Spawns two diagonal rows of projectile enemies, one on each side of the player, that fly inward
 * and downward, plus one graviton enemy far to one side. SetDifficulty sets row length, spacing
 * and speed and has to run before SpawnObjects; until then the row length is 0 and no projectiles
 * spawn.
 */
using UnityEngine;

public class DiagonalRainSection : ISection
{
    private float sideDistance = 18;
    private float topDistance = 15;
    public ProjectileEnemy projectileEnemyPrefab;

    public GravitonEnemy gravitonEnemyPrefab;

    private float difficultyFactor;

    private int amountPerSide;
    private float spacing;
    private float velocity;
    
    public override float GetHeight()
    {
        return 32;
    }

    public void SetDifficulty(float difficultyFactor)
    {
        this.difficultyFactor = difficultyFactor;
        // At difficulty 0.5: spacing 3, 10 enemies per side, speed 5.
        spacing = 3.5f - this.difficultyFactor;
        amountPerSide = 8 + Mathf.RoundToInt(this.difficultyFactor * 4);
        velocity = 4 + this.difficultyFactor * 2;
    }

    public override void SpawnObjects()
    {
        // i is -1 for the left side, then 1 for the right side.
        for (int i = -1; i < 2; i += 2)
        {
            float horizontalOffset = spacing * 0.25f;
            Vector2 startPos = new Vector2(gameManager.activePlayer.transform.position.x + i * sideDistance, topDistance);
            for (int j = 0; j < amountPerSide; j++)
            {
                // Offsets centred on zero lay the row along a line through startPos. The line is
                // turned 45 degrees one way on the left and the opposite way on the right.
                Vector2 spawnPos = startPos + PhysicsUtils.GetRotated(new Vector2(spacing * (j - (amountPerSide - 1) / 2f) + horizontalOffset, 0), Mathf.PI / 4 * -i);
                // The left row moves down and right; the right row moves down and left.
                Vector2 desiredMovement = new Vector2(-i, -1).normalized;
                
                ProjectileEnemy projectileEnemy = Instantiate(projectileEnemyPrefab, transform);
                projectileEnemy.transform.localPosition = spawnPos;
                projectileEnemy.transform.SetParent(gameManager.enemyContainer.transform);
                projectileEnemy.gameManager = gameManager;
                projectileEnemy.GetComponent<Explosive>().gameManager = gameManager;
                projectileEnemy.desiredMovement = desiredMovement * velocity;
            }
        }

        GravitonEnemy gravitonEnemy = Instantiate(gravitonEnemyPrefab, transform);
        float horizontalRadius = 32;
        int side = Random.value > 0.5f ? 1 : -1;
        // Placed 32 units to a random side, 15 to 25 units above the section bottom.
        gravitonEnemy.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x + side * horizontalRadius, 15 + Random.value * 10);
        gravitonEnemy.transform.SetParent(gameManager.enemyContainer.transform);
        gravitonEnemy.gameManager = gameManager;
        gravitonEnemy.GetComponent<Explosive>().gameManager = gameManager;
    }
}
