/*
 * Base for a vertical slice of a district that reports its height and spawns its contents;
 * gameManager must be set before SpawnObjects.
 */
using UnityEngine;

public abstract class ISection : MonoBehaviour
{
    
    public struct LoadedSection
    {
        public ISection section;
        public float startPositionY;

        public LoadedSection(ISection section, float startPositionY)
        {
            this.section = section;
            this.startPositionY = startPositionY;
        }
    }
    
    [HideInInspector] public GameManager gameManager;
    
    public abstract float GetHeight();
    
    public abstract void SpawnObjects();
}
