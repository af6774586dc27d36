/*
 * Asset-backed singleton that spawns street and sidewalk blockers from the "Objects" spawn pool. A
 * blocker prefab is chosen in this order: a caller-supplied prefab, then the biome's sidewalk or
 * street prefab, then the fallback. The spawned instance is placed at the given map point and
 * handed the pool.
 */
using System;
using System.Collections.Generic;
using THUtils;
using UnityEngine;
using PathologicalGames;
using _WildCity.Procedual;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;
using AdvancedInspector;
using ProceduralToolkit;

public class BlockerSettings : ScriptableSingleton<BlockerSettings>
{
    /// <summary>
    /// Fetched lazily on the first spawn rather than at load, since this is an asset.
    /// </summary>
    private SpawnPool _pool;

    [SerializeField] private BlockerPrefab _fallbackBlocker;
    [SerializeField] private BlockerPrefab _bananaBlocker;
    public BlockerPrefab BananaBlockerPrefab { get { return _bananaBlocker; } }
    [SerializeField] private AudioClip _bananaDestroySound;
    public AudioClip BananaDestroySound { get { return _bananaDestroySound; } }

    /// <summary>
    /// This is keyed by biome. A missing biome, or a null entry for the needed kind, falls through
    /// to the fallback blocker.
    /// </summary>
    [SerializeField]  private BiomeBlockerSetupDictionary _blockerSetup;

    public BlockerPrefab SpawnBlockerPrefab(Point worldPosition, BiomeType biomeType, bool isSidewalk, BlockerPrefab customBlockerPrefab = null)
    {
        if (_pool == null)
        {
            _pool = PoolManager.Pools["Objects"];
        }


        BlockerPrefab blockerPrefab = null;

        BiomeBlockerSetup setup;
        if (_blockerSetup.TryGetValue(biomeType, out setup))
        {
            blockerPrefab = isSidewalk ? setup.SidewalkPrefab : setup.StreetBlockerPrefab;
        }

        if (blockerPrefab == null)
        {
            blockerPrefab = _fallbackBlocker;
        }
        
        // A custom prefab bypasses the biome lookup entirely, although the lookup still runs
        // first.
        BlockerPrefab prefab = _pool.Spawn((customBlockerPrefab ?? blockerPrefab).transform).GetComponent<BlockerPrefab>();

        prefab.transform.position = worldPosition.AsVector3;

        // Initialize receives the pool so the blocker can be handed back to the pool that spawned
        // it.
        prefab.Initialize(_pool);
        
        return prefab;
    }
    
    [Serializable]
    class BiomeBlockerSetupDictionary : UDictionary<BiomeType, BiomeBlockerSetup>
    {
        
    }

    [Serializable]
    class BiomeBlockerSetup
    {
        public BlockerPrefab SidewalkPrefab;
        public BlockerPrefab StreetBlockerPrefab;
    }

    [Serializable]
    class MeshCollection
    {
        [SerializeField] private List<Transform> _prefabs = new List<Transform>();

        public BlockerPrefab GetRandom(SpawnPool _pool)
        {
            // This spawns one random entry of the list through the given pool and returns its
            // BlockerPrefab component.
            return _pool.Spawn(_prefabs.GetRandom()).GetComponent<BlockerPrefab>();
        }
    }
}
