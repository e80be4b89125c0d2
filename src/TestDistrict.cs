/*
 * A district of six sections. The first is always an upgrade section; each later one is a lattice
 * or diagonal rain section by coin flip, tuned by difficultyFactor. Start gives the background a
 * random dark tint and passes it the camera and the start height.
 */
using UnityEngine;

public class TestDistrict : District
{
    public EmptySection emptySectionPrefab;
    public UpgradeSection upgradeSectionPrefab;
    public SeekerSection seekerSectionPrefab;
    public DasherSection dasherSectionPrefab;
    public GravitonSection gravitonSectionPrefab;
    public LatticeSection latticeSectionPrefab;
    public DiagonalRainSection diagonalRainSectionPrefab;

    public GameObject background;
    
    private void Start()
    {
        // A random direction scaled to length 0.5, so no channel exceeds 0.5.
        Vector3 rand = new Vector3(Random.value, Random.value, Random.value);
        rand.Normalize();
        rand *= 0.5f;
        background.GetComponent<SpriteRenderer>().color = new Color(rand.x, rand.y, rand.z, 1);
        background.GetComponent<SpriteRenderer>().sortingOrder = latestDistrictID;
        background.GetComponent<LoopWithCamera>().playerCam = gameManager.gameCamera;
        background.GetComponent<LoopWithCamera>().startPositionY = startPositionY;
    }

    public override int GetSectionCount()
    {
        return 6;
    }

    protected override ISection SpawnSection(float bottomY)
    {
        ISection newSection;
        // highestSectionID is raised only after this returns, so 0 marks the first section.
        if (highestSectionID == 0)
        {
            newSection = Instantiate(upgradeSectionPrefab, transform);
        }
        else if (Random.value > 0.5f)
        {
            newSection = Instantiate(latticeSectionPrefab, transform);
            (newSection as LatticeSection).SetDifficulty(difficultyFactor);
        }
        else
        {
            newSection = Instantiate(diagonalRainSectionPrefab, transform);
            (newSection as DiagonalRainSection).SetDifficulty(difficultyFactor);
        }

        newSection.transform.position = new Vector2(0, bottomY);
        // Set before SpawnObjects, which reads the player position through it.
        newSection.gameManager = gameManager;
        newSection.SpawnObjects();

        return newSection;
    }
}
