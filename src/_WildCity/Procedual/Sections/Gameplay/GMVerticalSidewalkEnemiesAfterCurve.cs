/*
 * Limits after-curve sidewalk enemies to X positions -3 and 2, and offers none on streets 6 wide
 * or narrower.
 */
using System.Collections.Generic;

namespace _WildCity.Procedual.Sections.Gameplay
{
    [System.Serializable]
    public class GMVerticalSidewalkEnemiesAfterCurve : GMVerticalEnemiesAfterCurve
    {
        protected override List<int> GetPossibleXPositions(ISectionPlacement sectionPlacement)
        {
            List<int> possiblePositions = new List<int>();
            // E.g. width 6 yields no positions, width 7 yields both.
            if (_streetLayout.StreetWidth <= 6)
            {
                return possiblePositions;
            }

            possiblePositions.Add(-3);
            possiblePositions.Add(2);
            return possiblePositions;
        }
    }
}
