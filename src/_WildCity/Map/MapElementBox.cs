/*
 * Runs a breakable box that bursts into coins and then bananas when the player or a
 * PowershopEnemyBase runs into it. The constructor rolls both counts through DifficultyManager and
 * adds the coin count to ScoreManager's maximum at once. Like the other elements, the box model
 * lives in the "Objects" pool from one logical position before the box to one after it.
 * CollisionObjectEntered collects candidate street tiles ahead and places items on random free
 * ones. It stops when every item is placed or after 100 failed picks in a row, then removes the
 * box from the collision map and despawns it.
 */
using System.Collections.Generic;
using AdvancedInspector;
using DG.Tweening;
using PathologicalGames;
using ProceduralToolkit;
using THUtils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Map
{
    public class MapElementBox : MapElement, ICollisionObject, IPrefabSpawnable
    {
        GameObject _prefab;
        GameObject _box;
        GameObject _bananaPrefab;
        AudioClip _collectionSound;
        /// <summary>
        /// Passed on to every coin the box drops. It is kept apart from the box's own collection
        /// sound.
        /// </summary>
        AudioClip _coinCollectSound;
        int _bananaAmount;
        int _coinAmount;

        Procedual.SectionDirection _direction;

        public MapElementBox()
        {
            var spawner = CoinSpawner.Instance;
            // Rolled once per box, between the easy and hard settings. Bananas also pass through
            // BoxBananaDifficultyCurve; coins use the overload without a curve.
            _bananaAmount = DifficultyManager.GetRandom(spawner.EasyBoxSettings.BananaAmount,
                spawner.HardBoxSettings.BananaAmount, spawner.BoxBananaDifficultyCurve);
            _coinAmount = DifficultyManager.GetRandom(spawner.EasyBoxSettings.CoinAmount,
                spawner.HardBoxSettings.CoinAmount);
            // This happens at construction, so the box's coins count toward the maximum whether or
            // not the box is ever opened.
            ScoreManager.Instance.AddMaxCoins(_coinAmount);
        }

      

        public override bool IsWalkable => true;

        public override void AddDistanceFunctionCalls(System.Action<int, System.Action,Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (addStartDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute - 1, Activate,Edge.Top);
            }

            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 1, Deactivate,Edge.Bottom);
            }
        }

        void Deactivate()
        {
            DespawnBox();
        }

        void DespawnBox()
        {
            if (_box != null)
            {
                PoolManager.Pools["Objects"].Despawn(_box.transform);
                _box = null;
            }
        }

        void Activate()
        {
            _box = PoolManager.Pools["Objects"].Spawn(_prefab.transform, _worldPosition, Quaternion.identity).gameObject;
            if (_direction == Procedual.SectionDirection.Left)
            {
                _box.transform.Rotate(Vector3.up, -90f);
            }
        }
        
        #region CollisionObject

        //The player drove against on Collider (this collider, a coin, a powerup or an enemy)
        public CollisionObjectType CollisionObjectType => CollisionObjectType.Coin;

        public bool CollisionObjectEntered(ICollisionObject other)
        {
            // Only the player or a PowershopEnemyBase opens the box. Any other collider gets true
            // back and leaves the box intact.
            var canOpenBox = other.CollisionObjectType == CollisionObjectType.Player;
            if (!canOpenBox && other is PowershopEnemyBase)
            {
                canOpenBox = true;
            }
            
            //Player collided with box
            if (canOpenBox)
            {
                //spawn particles
                var spawner = CoinSpawner.Instance;
                PoolManager.Pools["Particles"].Spawn(spawner.BoxSpawnSettings.BoxDestroyParticlePrefab,
                    _worldPosition, spawner.BoxSpawnSettings.BoxDestroyParticlePrefab.transform.rotation);
                AudioManager.Instance.PlayEffect(_collectionSound);

                //coin or banana?
                var spawnCoins = true;
                // Coins are placed first. A box with zero coins goes straight to bananas, and
                // after the last coin the loop switches to bananas further down.
                var itemToSpawnAmount = _coinAmount;
                if (itemToSpawnAmount == 0)
                {
                    itemToSpawnAmount = _bananaAmount;
                    spawnCoins = false;
                }


                //spawns around x + 3 - x + 8 // -1/0/1
                var tries = 0;
                var allPossibilities = new List<Point>();
                // Candidates are the six logical rows 3 to 8 ahead of the box. In each row j runs
                // from -StreetWidth/2 up to, but not including, StreetWidth/2, using integer
                // division: width 3 gives -1 and 0, and width 4 gives -2 to 1.
                for (int i = _logicalPositionAbsolute + 3; i < _logicalPositionAbsolute + 9; i++)
                {
                    //get section
                    var section = MapManager.Instance.SectionMap.GetSectionForLogicalPosition(i);

                    for (var j = -section.StreetWidth / 2; j < section.StreetWidth / 2; j++)
                    {
                        // The row index is made relative to its section, so GetWorldPosition can
                        // turn the section-local point into a world tile.
                        var locPos = i - section.LogicalStartPosition;
                        var point = new Point(j, locPos);
                        allPossibilities.Add(section.GetWorldPosition(point));
                    }
                }

                Debug.Log("Boxspawning " + _coinAmount + " coins and " + _bananaAmount + " bananas, available points: " +
                          allPossibilities.Count);

                //random 
                while (itemToSpawnAmount > 0 && tries < 100)
                {
                    //get a random tile from that
                    var randomTile = allPossibilities.GetRandom();

                    //check that is free
                    if (MapManager.Instance.IsFree(randomTile))
                    {
                        //make sure its not next to an item (enemy, powerup, coin, other banana, etc.)
                        if (!spawnCoins)
                        {
                            //check it its on the street
                            var logicalPosition = MapManager.Instance.CurveMap.GetLogicalPositionForStreetWorlPos(randomTile);

                            //get section
                            var sections = MapManager.Instance.SectionMap.Sections;

                            Procedual.Section sectionForThat = null;

                            // Takes the last section that starts at or before the tile's logical
                            // position. This relies on Sections being ordered by
                            // LogicalStartPosition, because the loop stops at the first later one.
                            for (var i = 0; i < sections.Count; i++)
                            {
                                var section = sections[i];
                                if (section.LogicalStartPosition > logicalPosition)
                                {
                                    break;
                                }

                                sectionForThat = section;
                            }

                            if (sectionForThat != null)
                            {
                                var interSectionPos = sectionForThat.GetSectionPosition(randomTile);
                                var free = sectionForThat.GetFreePlayerPath();
                                // The neighbour check runs only for tiles on the section's free
                                // player path. Tiles off that path, or with no section found, skip
                                // it and are used directly.
                                if (free.Contains(interSectionPos))
                                {
                                    var shouldSkip = false;
                                    // Scans the 3x3 block around the tile; for example, tile
                                    // (4,10) checks x 3 to 5 and y 9 to 11. Any occupied cell
                                    // rejects the tile as one failed try.
                                    for (int i = randomTile.X - 1; i < randomTile.X + 2; i++)
                                    {
                                        for (int j = randomTile.Y - 1; j < randomTile.Y + 2; j++)
                                        {
                                            if (!MapManager.Instance.IsFree(new Point(i, j)))
                                            {
                                                Debug.Log("Abort placing banana!");
                                                shouldSkip = true;
                                                break;
                                            }
                                        }

                                        if (shouldSkip)
                                        {
                                            break;
                                        }
                                    }

                                    if (shouldSkip)
                                    {
                                        tries++;
                                        continue;
                                    }
                                }
                            }

                            itemToSpawnAmount--;
                            tries = 0;

                            //spawn and reserve banana
                            var bananaElement = new BananaBlocker(ScriptableSingleton<BlockerSettings>.Instance.BananaBlockerPrefab);
                            // The banana goes into the layout at its target tile immediately.
                            // CollisionManualLeave right after Activate takes it out of collision
                            // while it flies, and the OnComplete callback enters it again once it
                            // has landed.
                            MapManager.Instance.GameplayLayout.AddElement(bananaElement, randomTile,logicalPosition,true,true);
                            bananaElement.Activate();
                            MapManager.Instance.CollisionManualLeave(bananaElement, randomTile);
                            var banana = bananaElement.GetBlockerPrefab();
                            // Parented to the banana with a zero local position, so the trail
                            // follows the jump.
                            var spawnedParticles = PoolManager.Pools["Particles"].Spawn(
                                spawner.BoxSpawnSettings.BananaFlyParticlePrefab,
                                Vector3.zero,
                                Quaternion.identity, banana.transform);
                            spawnedParticles.transform.localPosition = Vector3.zero;
                            spawnedParticles.Play();
                            // The jump starts from the box's position, not the target tile.
                            banana.transform.position = _worldPosition;
                            //spawn them there as an animated parable
                            banana.transform.DOJump(randomTile,
                                    spawner.BoxSpawnSettings.JumpHeight,
                                    spawner.BoxSpawnSettings.NumJumps,
                                    spawner.BoxSpawnSettings.Duration)
                                .SetEase(spawner.BoxSpawnSettings.EasingCurve)
                                .OnComplete(() =>
                                {
                                    // The banana lands at ground height. The particles go back
                                    // under the Particles pool group before they stop, so they no
                                    // longer ride along with the banana.
                                    var pos = banana.transform.position;
                                    pos.y = 0;
                                    banana.transform.position = pos;
                                    spawnedParticles.transform.SetParent(PoolManager.Pools["Particles"].group);
                                    spawnedParticles.Stop();
                                    MapManager.Instance.CollisionManualEnter(bananaElement, randomTile);
                                });
                        }
                        else
                        {
                            itemToSpawnAmount--;
                            tries = 0;
                            // A coin animates itself instead. AnimateFrom stores the box position,
                            // and the coin's OnSpawn jumps it from there to randomTile when the
                            // coin is activated. Its collision entry is added right away.
                            var coin = new MapElementCoin();
                            coin.SetPrefab(spawner.CoinPrefab, _coinCollectSound, _direction);
                            coin.AnimateFrom(_worldPosition);
                            MapManager.Instance.AddElement(coin, randomTile,Procedual.CurveMap.Instance.GetLogicalPositionForStreetWorlPos(randomTile));
                            MapManager.Instance.CollisionManualEnter(coin, randomTile);
                            // After the last coin, placement moves on to bananas. With zero
                            // bananas the loop condition ends it here.
                            if (itemToSpawnAmount == 0)
                            {
                                itemToSpawnAmount = _bananaAmount;
                                spawnCoins = false;
                            }
                        }
                    }
                    else
                    {
                        tries++;
                    }
                }

                // Items still unplaced at this point are dropped and never retried.
                if (tries >= 100)
                {
                    Debug.LogWarning("Could not spawn all Items from box!");
                }

                // Removal happens only when the box was opened. The method returns true in either
                // case.
                MapManager.Instance.CollisionManualLeave(this, _worldPosition);
                DespawnBox();
            }

            return true;
        }

        public void CollisionObjectLeft(ICollisionObject other)
        {
        }

        public void CollisionObjectReachedCenter(ICollisionObject other)
        {

        }

        public void CollisionObjectTryLeft(ICollisionObject other)
        {
        }
        public void FrontEnteredNewTile(Point point)
        {
        }
        #endregion

        /// <summary>
        /// Must run before Activate. The direction also rotates the box model and is handed to
        /// every coin the box drops.
        /// </summary>
        public void SetPrefab(GameObject prefab, AudioClip collectionSound, Procedual.SectionDirection direction)
        {
            _direction = direction;
            _collectionSound = collectionSound;
            _prefab = prefab;
        }

        public void SetBananaPrefab(GameObject bananaPrefab)
        {
            _bananaPrefab = bananaPrefab;
        }

        public void SetCoinCollectSound(AudioClip coinCollectSound)
        {
            _coinCollectSound = coinCollectSound;
        }
    }
}
