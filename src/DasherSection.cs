/*
 * A 36-unit section that spawns two dasher enemies, 8 units left and right of the player at
 * mid-height. A coin flip picks the four-way or eight-way prefab for each.
 */
using UnityEngine;

public class DasherSection : ISection
{
    public SimpleDasherEnemy simpleDasherEnemy4wayPrefab;
    public SimpleDasherEnemy simpleDasherEnemy8wayPrefab;

    public override float GetHeight()
    {
        return 36;
    }

    public override void SpawnObjects()
    {
        SimpleDasherEnemy dasherEnemy1 = Instantiate(Random.value > 0.5 ? simpleDasherEnemy4wayPrefab : simpleDasherEnemy8wayPrefab, transform);
        SimpleDasherEnemy dasherEnemy2 = Instantiate(Random.value > 0.5 ? simpleDasherEnemy4wayPrefab : simpleDasherEnemy8wayPrefab, transform);

        // Placed in section-local coordinates, then moved under the shared enemy container.
        // SetParent keeps the world position, so the enemy is not destroyed along with the
        // section.
        dasherEnemy1.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x - 8, GetHeight() / 2);
        dasherEnemy1.transform.SetParent(gameManager.enemyContainer.transform);
        dasherEnemy1.gameManager = gameManager;
        dasherEnemy1.GetComponent<Explosive>().gameManager = gameManager;

        dasherEnemy2.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x + 8, GetHeight() / 2);
        dasherEnemy2.transform.SetParent(gameManager.enemyContainer.transform);
        dasherEnemy2.gameManager = gameManager;
        dasherEnemy2.GetComponent<Explosive>().gameManager = gameManager;
    }
}
