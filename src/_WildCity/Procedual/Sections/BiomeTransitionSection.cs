/*
 * A zero-length water section that switches the level to a new biome. SetBiome must be called
 * before creation, which starts a new curve with that biome's default width, makes it current,
 * updates the shared street width and registers a bridge position with the friend score spawner.
 * GetAfterTransitionSection supplies a park entrance when entering or leaving the park.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Procedual.Sections
{
    public class BiomeTransitionSection : WaterSectionBase
    {
        private BiomeHolder _biome;

        public override int Length => 0;

        public void SetBiome(BiomeHolder biome)
        {
            _biome = biome;
        }

        protected internal override void OnCreateSection()
        {
            Curve curve = new Curve(StartPosition, LogicalStartPosition, this.SectionDirection, _biome.DefaultLevelWidth, _biome);
            CurveMap.Instance.AddCurve(curve);

            CurrentCurve = curve;
            SectionMap.ContinuousParameters.StreetWidth = _biome.DefaultLevelWidth;
            
            SectionMap.ContinuousParameters.StreetWidth = _biome.DefaultLevelWidth;
            THUtils.Singleton<FriendScoreSpawner>.Instance.RegisterBridgePosition(LogicalStartPosition);

        }

        public override void Fill(GameplayLayout gameplayLayout, GenericGraphicsLayout genericGraphicsLayout)
        {
            // With Length 0, this loop registers no lanes.
            for (int i = 0; i < Length; i++)
            {
                SectionMapGenerator.RegisterHorizontalLane(LogicalStartPosition + i);
            }

            base.Fill(gameplayLayout, genericGraphicsLayout);
        }

        public Section GetAfterTransitionSection(BiomeType lastBiome)
        {
            if (_biome.BiomeType == BiomeType.Park || lastBiome == BiomeType.Park)
            {
                return SectionAtlas.GetCodeSectionByType<ParkEntranceSection>();
            }

            return null;
        }
    }
}
