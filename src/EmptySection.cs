/*
 * A 16-unit section that spawns nothing, leaving a gap.
 */
using UnityEngine;

public class EmptySection : ISection
{
    public override float GetHeight()
    {
        return 16;
    }

    public override void SpawnObjects()
    {
    }
}
