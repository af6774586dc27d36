/*
 * Interface through which gameplay modules write into and query the section being generated.
 * Modules add gameplay elements, collision objects and meshes or prefabs at local points. They
 * convert section-relative directions and points to world values. They can also ask whether a tile
 * is free, walkable or sidewalk, and which other modules the section uses.
 */
using System.Collections.Generic;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Procedual
{
    public interface ISectionPlacement
    {
        int Length { get; }

        int SectionStartPosition { get; }

        int RotationOffset { get; }

        SectionDirection SectionDirection { get; }

        Curve CurrentCurve { get; }

        void AddGameplayElement(Point point, MapElement element, bool addStartDistanceFunction = true, bool addStopDistanceFunction = true);

        void AddCollisionObject(Point point, ICollisionObject collisionObject);

        void AddGraphicsElement(Point point,
            Mesh mesh,
            Direction rotation = Direction.D0,
            bool castShadow = true,
            Vector3 placementOffset = new Vector3());

        void AddGraphicsElement(Point point, Transform transform, Direction rotation = Direction.D0, bool castShadow = true);

        /// <summary>
        /// Callers pass section-relative angles such as 0, 90, 180 or 270 and get the world angle
        /// back for spawners.
        /// </summary>
        float ConvertRelativeToAbsoluteDirection(float direction);

        Point GetWorldPosition(Point position);

        List<Point> GetFreePlayerPath();

        /// <summary>
        /// GMMovingPlatforms accepts a null result here and treats it as no modules.
        /// </summary>
        List<IGameplayModule> GetUsedModules();

        bool IsFree(Point point);

        bool IsWalkable(Point point);

        bool IsLocalXPositionSidewalk(int localX);

        void MarkHorizontalStreetPosition(int yPosition);
    }
}
