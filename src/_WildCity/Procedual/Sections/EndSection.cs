/*
 * Three-row closing section whose special visuals place the biome's level-end graphics when set,
 * register lanes and lay a 25-long level-filling ground tile after its last row.
 */
using ProceduralToolkit;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Procedual.Sections
{
    public class EndSection : Section
    {
        public override int Length
        {
            get { return 3; }
        }

        protected override void CreateSpecialVisuals()
        {
	        
			var levelEndSectionBehaviour = CurrentCurve.Biome.LevelendSection;
	        if (levelEndSectionBehaviour != null)
	        {
		        var graphicsSection = levelEndSectionBehaviour.GraphicsSection;
				Procedual.GraphicsSections.EnviormentGraphicsPlacer.PlaceGraphics(graphicsSection, SectionStartPosition, CurrentCurve, true, _genericGraphicsLayout);
	        }
	        // Registers Length + 10 lanes from the start; the flag is true only for the 10 past
	        // the section, i.e. i from 3 to 12.
	        for (int i = 0; i < Length + 10; i++)
	        {
		        SectionMapGenerator.RegisterHorizontalLane(LogicalStartPosition + i, i >= Length);
	        }

	        SpecialVisuals.PlaceLevelFillingTile(LogicalStartPosition + Length, CurrentCurve, 25, CurrentCurve.Biome.DefaultGroundMesh);
        }
        
        protected internal override void OnCreateSection() {}
    }
}
