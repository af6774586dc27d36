/*
 * Shows a pooled friend-score display at this map position only while it is in range.
 * AddDistanceFunctionCalls registers Activate one logical position before the element and
 * Deactivate one position after it. SetPrefab must run before Activate, because Activate spawns
 * _prefab and passes the stored sprite and score to its FriendScoreDisplayIngame component.
 */
using System;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class MapElementFriendScore : _WildCity.Map.MapElement
{
    /// <summary>
    /// Set once in the constructor. When true, Activate lifts the display one unit and tilts it 50
    /// degrees about its z axis.
    /// </summary>
    readonly bool _isOnBridge;
    private GameObject _prefab;
    GameObject _spawned;
    _WildCity.Procedual.SectionDirection _direction;
    Sprite _image;
    int _score;

    public MapElementFriendScore(bool isOnBridge)
    {
        _isOnBridge = isOnBridge;
    }

    public override bool IsWalkable => true;

    public override void AddDistanceFunctionCalls(Action<int, Action,_WildCity.Map.Edge> addFunction,
        bool addStartDistanceFunction,
        bool addStopDistanceFunction)
    {
        if (addStartDistanceFunction)
        {
            addFunction(_logicalPositionAbsolute - 1, Activate,_WildCity.Map.Edge.Top);
        }

        if (addStopDistanceFunction)
        {
            addFunction(_logicalPositionAbsolute + 1, Deactivate,_WildCity.Map.Edge.Bottom);
        }
    }

    void Deactivate()
    {
        Despawn();
    }

    void Despawn()
    {
        // With nothing spawned this does nothing. Clearing the field afterwards stops the same
        // pooled instance from being despawned twice.
        if (_spawned != null)
        {
            PoolManager.Pools["Objects"].Despawn(_spawned.transform);
            _spawned = null;
        }
    }

    void Activate()
    {
        var rot = Quaternion.identity;
        // A Left section turns the display -90 degrees about y. Every other direction keeps the
        // identity rotation.
        if (_direction == _WildCity.Procedual.SectionDirection.Left)
        {
            rot = Quaternion.Euler(0,-90,0);
        }
        _spawned = PoolManager.Pools["Objects"].Spawn(_prefab.transform, _worldPosition.AsVector3, rot)
            .gameObject;

        _spawned.GetComponent<FriendScoreDisplayIngame>().SetInfo(_image, _score);

        if (_isOnBridge)
        {
            _spawned.transform.position += Vector3.up;
            _spawned.transform.Rotate(0f,0f,50f);
        }

    }

    public void SetPrefab(GameObject prefab,_WildCity.Procedual.SectionDirection direction, Sprite image, int score)
    {
        _score = score;
        _image = image;
        _direction = direction;
        _prefab = prefab;
    }
}
