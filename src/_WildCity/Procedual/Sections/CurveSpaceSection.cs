/*
 * Covers the rows right after a curve; its length is 2 until the curve section calls SetWidth with
 * the street width. On creation it flags in the shared parameters that the last section was a
 * curve. Filling adds, on wide curves, an arrow mesh pointing the way of the turn and then, when
 * the biome has one, the biome's curve graphics section.
 */
using ProceduralToolkit;
using UnityEngine;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;

namespace _WildCity.Procedual.Sections
{
    public class CurveSpaceSection : Section
    {
        [SerializeField]
        private Mesh _arrowMeshLeft;
        [SerializeField]
        private Mesh _arrowMeshRight;

        private int _width = 2;

        public override int Length
        {
            get { return _width; }
        }

        protected internal override void OnCreateSection()
        {
            SectionMap.ContinuousParameters.LastSectionWasCurve = true;
        }

        public override void Fill(Map.GameplayLayout gameplayLayout, Procedual.GenericGraphicsLayout genericGraphicsLayout)
        {
            base.Fill(gameplayLayout, genericGraphicsLayout);

	        // Arrows only for curves 6 or wider; at exactly 6 the direction stays zero, above 6 it
	        // is right for right-directed curves and forward otherwise.
	        if (CurrentCurve.Width >= 6)
	        {
		        var dir = Vector3.zero;
		        if (CurrentCurve.Width > 6)
		        {
			        dir = CurrentCurve.IsRightDirection ? Vector3.right : Vector3.forward;
		        }
		        if (SectionDirection == SectionDirection.Left)
		        {
			        AddGraphicsElement(new Point(-1, 2), _arrowMeshLeft, Direction.D90, false, dir);
		        }
		        else
		        {
			        AddGraphicsElement(new Point(0, 3), _arrowMeshRight, Direction.D270, false, dir);
		        }
	        }



	        var curveGraphicsSectionBehaviour = CurrentCurve.Biome.CurveGraphicsSection;
	        if (curveGraphicsSectionBehaviour)
	        {
		        EnviormentGraphicsPlacer.PlaceGraphics(curveGraphicsSectionBehaviour.GraphicsSection, LogicalStartPosition, CurrentCurve, true, genericGraphicsLayout);
	        }
        }

        public void SetWidth(int width)
        {
            _width = width;
        }
    }
}
