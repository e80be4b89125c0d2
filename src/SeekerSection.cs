/*
 * A 36-unit section that spawns two seeker enemies, 8 units left and right of the player at
 * mid-height 18. A coin flip picks the four-way or eight-way prefab for each.
 */
using UnityEngine;

public class SeekerSection : ISection
{
    public SimpleSeekerEnemy simpleSeekerEnemy4wayPrefab;
    public SimpleSeekerEnemy simpleSeekerEnemy8wayPrefab;

    public override float GetHeight()
    {
        return 36;
    }

    public override void SpawnObjects()
    {
        SimpleSeekerEnemy simpleSeekerEnemy = Instantiate(Random.value > 0.5 ? simpleSeekerEnemy4wayPrefab : simpleSeekerEnemy8wayPrefab, transform);
        SimpleSeekerEnemy simpleSeekerEnemy2 = Instantiate(Random.value > 0.5 ? simpleSeekerEnemy4wayPrefab : simpleSeekerEnemy8wayPrefab, transform);

        // The player's world x is used as a local x, which matches world x when the section sits
        // at x 0. Reparenting to the enemy container keeps the world position.
        simpleSeekerEnemy.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x - 8, GetHeight() / 2);
        simpleSeekerEnemy.transform.SetParent(gameManager.enemyContainer.transform);
        simpleSeekerEnemy.gameManager = gameManager;
        simpleSeekerEnemy.GetComponent<Explosive>().gameManager = gameManager;

        simpleSeekerEnemy2.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x + 8, GetHeight() / 2);
        simpleSeekerEnemy2.transform.SetParent(gameManager.enemyContainer.transform);
        simpleSeekerEnemy2.gameManager = gameManager;
        simpleSeekerEnemy2.GetComponent<Explosive>().gameManager = gameManager;
    }
}
