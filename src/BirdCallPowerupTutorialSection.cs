/*
 * Builds a fixed six-row tutorial crossing. Fill lays a crossing street over its whole length and
 * registers each row as a horizontal lane. It also places one graphics prefab, one wide and as
 * long as the section, at its start point.
 */
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections.Gameplay;
using Unitilities.Tuples;
using UnityEngine;

public class BirdCallPowerupTutorialSection : Section
{
    [UnityEngine.SerializeField] private Transform _birdCallGraphicsSection;
    public override int Length => 6;

    protected internal override void OnCreateSection()
    {
    }

    protected override void FillGameplayLayout()
    {
    }

    public override void Fill(GameplayLayout gameplayLayout, GenericGraphicsLayout genericGraphicsLayout)
    {
        base.Fill(gameplayLayout, genericGraphicsLayout);
        SpecialVisuals.SpawnCrossingStreet(Point.Zero, this, this.Length);

        for (int i = 0; i < Length; i++)
        {
            // Rows from LogicalStartPosition onward are marked; e.g. start 40 registers 40 through
            // 45.
            SectionMapGenerator.RegisterHorizontalLane(LogicalStartPosition + i);
        }

        genericGraphicsLayout.AddPrefab(GetWorldPosition(Point.Zero), CurrentCurve, _birdCallGraphicsSection, new Point(1, Length), Vector3.one,
            Vector3.zero, 0, true);
    }
}
