/*
 * Streams a fixed number of sections upward as the player climbs. HandleSections stacks new
 * sections from startPositionY while the highest top is within 12 units above maxVisitedY. It
 * destroys sections whose top has fallen more than 10 units below maxVisitedY. Subclasses choose
 * the sections and their count. highestSectionID counts every section ever added, so destroyed
 * sections still count toward AllSectionsVisited.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class District : MonoBehaviour
{
    public struct LoadedDistrict
    {
        public District district;
        public float startPositionY;

        public LoadedDistrict(District district, float startPositionY)
        {
            this.district = district;
            this.startPositionY = startPositionY;
        }
    }
    
    /// <summary>
    /// Shared by all districts and raised in each Awake.
    /// </summary>
    protected static int latestDistrictID = 0;
    
    [HideInInspector] public GameManager gameManager;
    [HideInInspector] public float startPositionY;
    [HideInInspector] public float difficultyFactor;

    /// <summary>
    /// Ordered bottom to top, since each new section starts at the previous top.
    /// </summary>
    protected IList<ISection.LoadedSection> activeSections;
    protected int highestSectionID = 0;

    private const float loadSectionAtOffsetY = 12;
    private const float removeSectionAtOffsetY = 10;
    
    private void Awake()
    {
        activeSections = new List<ISection.LoadedSection>();
        latestDistrictID++;
    }

    private void OnDestroy()
    {
        foreach (ISection.LoadedSection loadedSection in activeSections)
        {
            Destroy(loadedSection.section.gameObject);
        }
        activeSections.Clear();
    }

    public void HandleSections(float maxVisitedY)
    {
        // With the highest top at 136, a new section spawns once maxVisitedY passes 124.
        for (float highestY = CalculateHighestSectionTopY(); !AllSectionsVisited() && maxVisitedY + loadSectionAtOffsetY > highestY; highestY = CalculateHighestSectionTopY())
        {
            ISection spawnedSection = SpawnSection(highestY);
            AddSection(spawnedSection, highestY);
        }

        DestroyOldSections(maxVisitedY);
    }

    public bool AllSectionsVisited()
    {
        return GetSectionCount() == highestSectionID;
    }

    public float CalculateHighestSectionTopY()
    {
        if (activeSections.Count == 0) return startPositionY;
        return activeSections[activeSections.Count - 1].startPositionY + activeSections[activeSections.Count - 1].section.GetHeight();
    }

    private void DestroyOldSections(float maxVisitedY)
    {
        for (int i = 0; i < activeSections.Count; i++)
        {
            ISection.LoadedSection loadedSection = activeSections[i];
            // A section starting at 100 with height 36 is removed once maxVisitedY passes 146. The
            // i-- keeps the loop on the element that slid into slot i.
            if (loadedSection.startPositionY
                + loadedSection.section.GetHeight()
                + removeSectionAtOffsetY < maxVisitedY)
            {
                Destroy(loadedSection.section.gameObject);
                activeSections.RemoveAt(i);
                i--;
            }
        }
    }

    public abstract int GetSectionCount();

    private void AddSection(ISection section, float bottomY)
    {
        ISection.LoadedSection loadedSection = new ISection.LoadedSection(section, bottomY);
        activeSections.Add(loadedSection);
        highestSectionID++;
    }

    protected abstract ISection SpawnSection(float bottomY);
}
