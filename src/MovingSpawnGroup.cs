/*
 * An empty SpawnGroup subtype; the spawners use it as their enemy pool asset.
 */
using _WildCity.Enemies.Spawn;
using UnityEngine;

public class MovingSpawnGroup : SpawnGroup {
}
