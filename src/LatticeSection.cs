/*
 * Spawns a jittered grid of homebound enemies centred above the player, each given the grid centre
 * as its home point, plus one graviton enemy far to one side. SetDifficulty randomises grid size,
 * spacing and jitter around the difficulty factor. GetHeight reads those fields, so its result
 * depends on whether SetDifficulty has run.
 */
using UnityEngine;

public class LatticeSection : ISection
{
    public HomeboundEnemy homeboundEnemyPrefab;
    public GravitonEnemy gravitonEnemyPrefab;

    private float difficultyFactor;

    private float randomnessFactor = 0.5f;
    private int amountX = 5;
    private float spacingX = 8;
    private int amountY = 3;
    private float spacingY = 8;
    private float bufferY = 10;

    public override float GetHeight()
    {
        // The rows plus 10 units of margin above and below: the defaults give 8 * 3 + 20 = 44.
        return spacingY * amountY + bufferY * 2;
    }

    public void SetDifficulty(float difficultyFactor)
    {
        this.difficultyFactor = difficultyFactor;
        // Each value draws its own random offset. At difficulty 0.5 this gives 3 to 5 columns, 2
        // to 4 rows and spacings of 7.2 to 8.8.
        randomnessFactor = GetRandomValueInRange(difficultyFactor, 0.5f) * 0.75f;
        amountX = 3 + Mathf.RoundToInt(GetRandomValueInRange(difficultyFactor, 0.5f) * 2);
        amountY = 2 + Mathf.RoundToInt(GetRandomValueInRange(difficultyFactor, 0.5f) * 2);
        spacingX = 10 - GetRandomValueInRange(difficultyFactor, 0.4f) * 4;
        spacingY = 10 - GetRandomValueInRange(difficultyFactor, 0.4f) * 4;
    }

    private float GetRandomValueInRange(float basis, float range)
    {
        // Uniform within half the range either side of basis, clamped to 0..1.
        return Mathf.Clamp01(basis + (Random.value - 0.5f) * range);
    }

    public override void SpawnObjects()
    {
        Vector2 startPos = new Vector2(gameManager.activePlayer.transform.position.x, GetHeight() / 2);
        // Float loops centered on zero; each bound lies half a spacing past the last row or column,
        // so drift in the float sums cannot drop it.
        for (float i = -((amountY - 1) / 2f) * spacingY; i <= (amountY / 2f) * spacingY; i += spacingY)
        {
            // With 5 columns at spacing 8, j runs -16, -8, 0, 8, 16 and stops at 24, past the
            // bound of 20.
            for (float j = -((amountX - 1) / 2f) * spacingX; j <= (amountX / 2f) * spacingX; j += spacingX)
            {
                HomeboundEnemy homeboundEnemy = Instantiate(homeboundEnemyPrefab, transform);
                // Jitter is up to half a spacing each way, times randomnessFactor: at most 3 units
                // for spacing 8 at factor 0.75.
                Vector2 randomness = new Vector2((Random.value - 0.5f) * spacingX, (Random.value - 0.5f) * spacingY) *
                                     randomnessFactor;
                homeboundEnemy.transform.localPosition = startPos + new Vector2(j, i) + randomness;
                homeboundEnemy.transform.SetParent(gameManager.enemyContainer.transform);
                // In world coordinates, while the spawn position above is local to the section.
                homeboundEnemy.centerPoint = (Vector2) transform.position + startPos;
                homeboundEnemy.gameManager = gameManager;
                homeboundEnemy.GetComponent<Explosive>().gameManager = gameManager;
            }
        }

        GravitonEnemy gravitonEnemy = Instantiate(gravitonEnemyPrefab, transform);
        float horizontalRadius = 32;
        int side = Random.value > 0.5f ? 1 : -1;
        gravitonEnemy.transform.localPosition = new Vector2(
            gameManager.activePlayer.transform.position.x + side * horizontalRadius, 15 + Random.value * 10);
        gravitonEnemy.transform.SetParent(gameManager.enemyContainer.transform);
        gravitonEnemy.gameManager = gameManager;
        gravitonEnemy.GetComponent<Explosive>().gameManager = gameManager;
    }
}
