/*
 * One-row section that, after the base fill, puts a blocker on the first point of the free player
 * path, built from the curve's biome, the sidewalk check for that point's X and the serialized
 * prefab.
 */
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections.Gameplay;

public class BlockerSectionFirst : Section
{
    public override int Length
    {
        get { return 1; }
    }

    protected internal override void OnCreateSection()
    {
    }

    [SerializeField]
    private BlockerPrefab _blockerPrefab;


    protected override void FillGameplayLayout()
    {
        base.FillGameplayLayout();

        var freePath = GetFreePlayerPath();
        // Index 0 throws if the free path comes back empty.
        var firstPathPoint = freePath[0];
        var element = new MapElementBlocker(CurrentCurve.Biome.BiomeType, IsLocalXPositionSidewalk(firstPathPoint.X), true, _blockerPrefab);
        AddGameplayElement(firstPathPoint, element, true, true);
    }
}
