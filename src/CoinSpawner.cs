/*
 * Places collectibles on a generated level and drops bonus coins at runtime. SpawnCoins first
 * filters the section map. It keeps sections that have a free player path, leaving out start and
 * end sections, and from those it picks a narrower set of box-eligible sections. It then derives
 * coin, diamond and box counts from the level length and level number. It hands each count to
 * SpawnObjects, which picks random free tiles and registers new elements with the gameplay layout.
 * SpawnCoin works on its own: it scans a few logical rows ahead of a world position, gathers free
 * street cells and scatters coins, with a chance of one diamond, onto them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using AdvancedInspector;
using ProceduralToolkit;
using Unitilities;
using Unitilities.Tuples;
using UnityEngine;

/// <summary>
/// Scene singleton holding the prefabs, sounds and tuning used for spawning; other code reads the
/// box settings, prefabs and sounds through the read-only properties below.
/// </summary>
public class CoinSpawner : THUtils.Singleton<CoinSpawner>
{
    /// <summary>
    /// Picks the logging text and, for Boxes, turns on the minimum spacing rule inside
    /// SpawnObjects.
    /// </summary>
    private enum SpawnType
    {
        Coins,
        Diamonds,
        Boxes
    }

    [SerializeField]
    private GameObject _coinPrefab;

    [SerializeField]
    private AudioClip _coinCollectSound;

    [SerializeField]
    private GameObject _diamondPrefab;

    [SerializeField]
    private AudioClip _diamondCollectSound;

    [SerializeField]
    private GameObject _boxPrefab;

    [SerializeField]
    private AudioClip _boxCollectSound;

    [SerializeField]
    private GameObject _bananaPrefab;

    /// <summary>
    /// Per-difficulty ranges for box contents; this class only exposes them through properties and
    /// never reads them itself.
    /// </summary>
    [System.Serializable]
    public class BoxSettings
    {
        [RangeValue(0, 10)]
        public AdvancedInspector.RangeInt BananaAmount = new AdvancedInspector.RangeInt(0, 3);

        [RangeValue(0, 10)]
        public AdvancedInspector.RangeInt CoinAmount = new AdvancedInspector.RangeInt(2, 5);
    };

    [SerializeField]
    private BoxSettings _easyBoxSettings;

    [SerializeField]
    private BoxSettings _hardBoxSettings;

    [System.Serializable]
    public class BoxSpawningSettings
    {
        public ParticleSystem BoxDestroyParticlePrefab;
        public ParticleSystem BananaFlyParticlePrefab;
        public ParticleSystem CoinFlyParticlePrefab;
        public float JumpHeight = 1f;
        public int NumJumps = 1;
        public float Duration = 0.5f;

        public AnimationCurve EasingCurve = new AnimationCurve(
            new Keyframe(0, 0),
            new Keyframe(1, 1)
        );
    };

    [SerializeField]
    private BoxSpawningSettings _boxSpawnSettings;

    /// <summary>
    /// Boxes per unit of level length; with 0.01, a level of length 300 gets round(3) = 3 boxes.
    /// </summary>
    [SerializeField]
    private float _boxSpawnLevelLengthFactor = 0.01f;

    [SerializeField]
    private AnimationCurve _boxBananaDifficultyCurve = new AnimationCurve(
        new Keyframe(0, 0, 1, 1),
        new Keyframe(1, 1, 1, 1)
    );

    /// <summary>
    /// Diamonds appear only from this level number onward.
    /// </summary>
    [SerializeField]
    private int _diamondStartLevel = 6;

    /// <summary>
    /// No boxes spawn below this level number.
    /// </summary>
    [SerializeField]
    private int _coinBoxStartLevel = 3;

    public GameObject CoinPrefab
    {
        get { return _coinPrefab; }
    }

    public BoxSettings EasyBoxSettings
    {
        get { return _easyBoxSettings; }
    }

    public BoxSettings HardBoxSettings
    {
        get { return _hardBoxSettings; }
    }

    public BoxSpawningSettings BoxSpawnSettings
    {
        get { return _boxSpawnSettings; }
    }

    public AnimationCurve BoxBananaDifficultyCurve
    {
        get { return _boxBananaDifficultyCurve; }
    }

    public AudioClip CoinCollectSound
    {
        get { return _coinCollectSound; }
    }

    public GameObject DiamondPrefab
    {
        get { return _diamondPrefab; }
    }

    public AudioClip DiamondCollectSound
    {
        get { return _diamondCollectSound; }
    }

    /// <summary>
    /// The same candidate list serves both coins and diamonds, while boxes draw from their own,
    /// narrower list.
    /// </summary>
    public void SpawnCoins(GameplayLayout gameplayLayout, SectionMap map, int levelLength)
    {
        #region Section Preparing
        List<Section> availableSectionsForCoins = new List<Section>();
        List<Section> availableSectionsForBoxes = new List<Section>();
        for (int i = 0; i < map.Sections.Count; i++)
        {
            var s = map.Sections[i];
            if (s is EndSection || s is StartSection)
                continue;

            // A section without any free player cell could never receive an element, so it is
            // dropped from both lists.
            var freePath = s.GetFreePlayerPath();
            if (freePath.Count == 0)
                continue;

            availableSectionsForCoins.Add(s);

            // Boxes are limited to blocker-fill sections that end at or before 15 units from the
            // level end and at least 10 units before the next curve starts. For example, a section
            // at 100 with length 20 is rejected if the next curve starts at 125, since 125 − 120 =
            // 5.
            if (s is BlockerFillSection)
            {
                if (s.LogicalStartPosition + s.Length > DifficultyManager.LevelLength - 15)
                    continue;

                Curve curveForPosition = MapManager.Instance.CurveMap.GetCurveForLogicalPosition(s.LogicalStartPosition);
                Curve endCurve = MapManager.Instance.CurveMap.GetNextCurve(curveForPosition);
                if (endCurve != null && endCurve.LogicalStartPosition - (s.LogicalStartPosition + s.Length) < 10)
                    continue;

                availableSectionsForBoxes.Add(s);
            }
        }

        // This only logs; spawning still goes ahead with whatever sections were found.
        if (availableSectionsForCoins.Count < 10)
        {
            Debug.LogError("Not enough available sections - wtf!");
        }
        #endregion

        #region Coins & Diamonds
        // One coin per five units of length, so 300 gives 60, and level 0 gets none. The maximum
        // is reported to the score manager before spawning, so it is the requested count even if
        // fewer tiles are found.
        int coins = Mathf.RoundToInt(levelLength * 0.2f);
        if (MapManager.Instance.Parameters.LevelNumber < 1)
            coins = 0;
        THUtils.Singleton<ScoreManager>.Instance.SetMaxCoins(coins);
        SpawnObjects<MapElementCoin>(gameplayLayout, map, coins, _coinPrefab, _coinCollectSound, SpawnType.Coins, availableSectionsForCoins);

        // The base is floor((length − 50) × 0.02), clamped to 0..100, plus one once the diamond
        // start level is reached. Length 300 gives 5 + 1 = 6, while earlier levels get zero.
        int diamonds = Mathf.Clamp(Mathf.FloorToInt(((float)(levelLength) - 50) * 0.02f), 0, 100);
        if (MapManager.Instance.Parameters.LevelNumber >= _diamondStartLevel)
            diamonds += 1;
        else
            diamonds = 0;
        SpawnObjects<MapElementDiamond>(gameplayLayout, map, diamonds, _diamondPrefab, _diamondCollectSound, SpawnType.Diamonds, availableSectionsForCoins);
        #endregion

        int boxes = Mathf.RoundToInt(levelLength * _boxSpawnLevelLengthFactor);
        
        
        if(MapManager.Instance.Parameters.LevelNumber < _coinBoxStartLevel)
            boxes = 0;
        
        // Each box gets the banana prefab and the coin sound before it is added to the layout.
        SpawnObjects<MapElementBox>(gameplayLayout, map, boxes, _boxPrefab, _boxCollectSound, SpawnType.Boxes, availableSectionsForBoxes,
            (MapElementBox o) =>
            {
                o.SetBananaPrefab(_bananaPrefab);
                o.SetCoinCollectSound(_coinCollectSound);
            },
            onlyBlockerFill: true);
    }

    /// <summary>
    /// Spawns 2 to 4 coins, because integer Random.Range excludes the upper bound, unless
    /// overwriteAmount is zero or more, in which case that exact count is used. A count of zero
    /// returns early. The collect sound plays once, before any cell is searched.
    /// </summary>
    public void SpawnCoin(Vector3 position, int overwriteAmount = -1)
    {
        int spawnCount = UnityEngine.Random.Range(2, 5);
        if (overwriteAmount >= 0)
        {
            spawnCount = overwriteAmount;
        }

        if (spawnCount <= 0)
            return;

        int loopProtection = 0;
        Point currentPos = MapManager.GetMapPos(position);
        int currentLogicalPos = MapManager.Instance.CurveMap.GetLogicalPositionForStreetWorlPos(currentPos);

        List<Tuple2<Point, SectionDirection>> availablePoints = new List<Tuple2<Point, SectionDirection>>();

        CoinSpawner s = THUtils.Singleton<CoinSpawner>.Instance;
        THUtils.Singleton<AudioManager>.Instance.PlayEffect(s.CoinCollectSound);

        // Scans logical rows 2 to 4 ahead. If none of them yielded a cell, it keeps going row by
        // row, up to 14 rows ahead at most.
        for (int logicForPoint = currentLogicalPos + 2; logicForPoint < currentLogicalPos + 5 || availablePoints.Count == 0; logicForPoint++)
        {
            if (logicForPoint >= currentLogicalPos + 15)
                break;

            var section = MapManager.Instance.SectionMap.GetSectionForLogicalPosition(logicForPoint);
            if (section != null)
            {
                // Covers x from −width/2 up to but not including width/2 with integer division, so
                // a width of 5 gives −2..1.
                for (int x = -section.StreetWidth/2; x < section.StreetWidth/2; x++)
                {
                    int sectionY = logicForPoint - section.LogicalStartPosition;
                    Point relPoint = new Point(x, sectionY);
                    Point worldPos = section.GetWorldPosition(relPoint);
                    // Cells equal to the player's jump target are left out.
                    Point playerTargetPos = new Point(THUtils.Singleton<_WildCity.Player>.Instance.EndJump);
                    
                    if (MapManager.Instance.IsFree(worldPos) && worldPos != playerTargetPos)
                    {
                        availablePoints.Add(new Tuple2<Point, SectionDirection>(worldPos, section.SectionDirection));
                    }
                }
            }
        }

        Debug.Log("PowerupKill, coin amount we want to spawn: " + spawnCount + " - available points count: " + availablePoints.Count);
        
        bool diamondSpawned = false;
        // Each pass takes one random cell and removes it, so spawning stops when the count is
        // reached or the cells run out.
        while (spawnCount > 0 && loopProtection < 100 && availablePoints.Count > 0)
        {
            var random = availablePoints.GetRandom();

            spawnCount--;
            loopProtection = 0;
            
            // Each pick has about a 10% chance of becoming a diamond until one diamond has
            // spawned; after that only coins follow, so one call yields at most one diamond.
            if (diamondSpawned || UnityEngine.Random.value <= 0.9f)
            {
                MapElementCoin coin = new MapElementCoin();
                coin.SetPrefab(s.CoinPrefab, s.CoinCollectSound, random.second);
                // Each element animates from the origin position, is added at the chosen cell with
                // that cell's logical position, and gets its collision entered manually straight
                // away.
                coin.AnimateFrom(currentPos);
                MapManager.Instance.AddElement(coin, random.first, CurveMap.Instance.GetLogicalPositionForStreetWorlPos(random.first));
                MapManager.Instance.CollisionManualEnter(coin, random.first);
            }
            else
            {
                diamondSpawned = true;
                MapElementDiamond diamond = new MapElementDiamond();
                diamond.SetPrefab(s.DiamondPrefab, s.DiamondCollectSound, random.second);
                diamond.AnimateFrom(currentPos);
                MapManager.Instance.AddElement(diamond, random.first, CurveMap.Instance.GetLogicalPositionForStreetWorlPos(random.first));
                MapManager.Instance.CollisionManualEnter(diamond, random.first);
            }


            availablePoints.Remove(random);
        }
    }

    /// <summary>
    /// Picks random sections and random free-path cells until amount objects are placed.
    /// loopProtection counts failures in a row and resets on each success, so the loop gives up
    /// after 100 misses in a row. A cell is used only if the layout already has an element there
    /// whose top is walkable and which has no collision objects or modifiers on it.
    /// </summary>
    private void SpawnObjects<T>(GameplayLayout gameplayLayout,
                                   SectionMap map,
                                   int amount,
                                   GameObject prefab,
                                   AudioClip collectionSound,
                                   SpawnType type,
                                   List<Section> availableSections,
                                   Action<T> onObjectSpawned = null,
                                   bool onlyBlockerFill = false) where T : MapElement, ICollisionObject, IPrefabSpawnable, new()
    {
        Debug.Log("Spawning " + type + ", Amount: " + amount);

        int spawnedCount = 0;
        int loopProtection = 0;
        int lastLogicPos = int.MinValue;

        while (spawnedCount < amount && loopProtection < 100 && availableSections.Count > 0)
        {
            Section section = availableSections.GetRandom();
            if (section is EndSection)
            {
                loopProtection++;
                continue;
            }

            List<Point> freeFields = section.GetFreePlayerPath();
            Point sectionPos = freeFields.GetRandom();
            Point worldPos = section.GetWorldPosition(sectionPos);
            int logicalPos = MapManager.Instance.CurveMap.GetLogicalPositionForStreetWorlPos(worldPos);

            // Box spacing is checked only against the box placed most recently, which must be more
            // than 25 logical units away.
            if (type == SpawnType.Boxes && Mathf.Abs(logicalPos - lastLogicPos) <= 25)
            {
                loopProtection++;
                continue;
            }

            // The new object faces the direction of the curve at that logical position.
            var curve = MapManager.Instance.CurveMap.GetCurveForLogicalPosition(logicalPos);

            var existing = gameplayLayout.GetElementAt(worldPos);
            if (existing != null && existing.TopMost.IsWalkable && existing.CollisionObjectsOnMe.Count == 0 &&
                existing.ModifierCount == 0)
            {
                var o = new T();
                o.SetPrefab(prefab, collectionSound, curve.Direction);
                if (onObjectSpawned != null)
                    onObjectSpawned(o);
                
                // The stored logical position is the section start plus the cell's Y, not the
                // curve-map value used for the spacing check.
                gameplayLayout.AddElement(o, worldPos, section.LogicalStartPosition + sectionPos.Y);
                existing.CollisionObjectEnter(o);

                lastLogicPos = logicalPos;
                spawnedCount++;
                loopProtection = 0;
            }
            else
            {
                loopProtection++;
            }
        }
        

        // The warning fires only when the failure limit is hit, not when the section list is
        // empty.
        if (loopProtection >= 100)
        {
            Debug.LogWarning("Could not find enough free walkable tiles for " + type + ", could only spawn " + spawnedCount + "/" + amount + "!");
        }
    }
}
