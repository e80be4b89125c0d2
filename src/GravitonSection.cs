/*
 * A 64-unit section that spawns three graviton enemies at random, within 16 units either side of
 * the player and up to 10 units above the section bottom, then hands them to the enemy container.
 */
using UnityEngine;

public class GravitonSection : ISection
{
    public GravitonEnemy gravitonEnemyPrefab;

    public override float GetHeight()
    {
        return 64;
    }

    public override void SpawnObjects()
    {
        for (int i = 0; i < 3; i++)
        {
            GravitonEnemy gravitonEnemy = Instantiate(gravitonEnemyPrefab, transform);
            float horizontalRadius = 32;
            gravitonEnemy.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x + (Random.value - 0.5f) * horizontalRadius, Random.value * 10);
            gravitonEnemy.transform.SetParent(gameManager.enemyContainer.transform);
            gravitonEnemy.gameManager = gameManager;
            gravitonEnemy.GetComponent<Explosive>().gameManager = gameManager;
        }
    }
}
