/*
 * Contract for a procedural gameplay module: a Priority, initialisation with street tiles and
 * widths, then generation into a section.
 */
using System.Collections.Generic;
using _WildCity.Map;

namespace _WildCity.Procedual
{
    public interface IGameplayModule
    {
        int Priority { get; }

        void Init(List<Point> streetTiles, int distanceToLastCurve, int streetWidth);

        void Generate(ISectionPlacement sectionPlacement);
    }
}
