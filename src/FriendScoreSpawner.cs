using System.Collections.Generic;
using _WildCity.Map;
using _WildCity.Procedual;
using UnityEngine;

public class FriendScoreSpawner : THUtils.Singleton<FriendScoreSpawner>
{
    [SerializeField]
    private GameObject _friendScoreDisplayPrefab;

    private List<int> _bridgePositions;

    public FriendScoreSpawner()
    {
    }

    [SerializeField]
    private List<int> _debugFriendPositions;

    public void SpawnFriends(int levelNumber, GameplayLayout _gameplayLayout, SectionMap _sectionMap)
    {
        // The map's level number 0 gets no friend markers, whatever levelNumber is passed.
        if (MapManager.Instance.Parameters.LevelNumber == 0)
        {
            return;
        }

        int logicalLevelStartPosition = 0;
        int levelEndPositiion = 0;

        // The start is the sum of the lengths of all earlier levels. For example, lengths 50 and
        // 60 put level 2 at 110.
        for (int i = 0; i < levelNumber; i++)
        {
            logicalLevelStartPosition += DifficultyManager.GetLevelLengthForLevel(i);
        }

        levelEndPositiion = logicalLevelStartPosition + DifficultyManager.GetLevelLengthForLevel(levelNumber);

        List<Friend> friendToUse;
        if (PlayerInventory.DebugStartWithoutMenu)
        {
            friendToUse = new List<Friend>();
            foreach (var score in _debugFriendPositions)
            {
                // Debug positions are offsets into the current level, turned into cumulative
                // scores.
                friendToUse.Add(new Friend((string)null, "DebugFriend", (uint)(score + logicalLevelStartPosition), Friend.Type.UNDEFINED));
            }
        }
        else
        {
            friendToUse = THUtils.Singleton<FacebookHandler>.Instance.FriendList;
        }

        if (friendToUse != null)
        {
            foreach (var friend in friendToUse)
            {
                // Scores are cumulative across levels. Only scores in the range (start, end] fall
                // in this level.
                if (friend.Score > logicalLevelStartPosition && friend.Score <= levelEndPositiion)
                {
                    // Converts the score to a zero-based position within the level. For example,
                    // start 110 and score 111 give 0.
                    int logicalFriendPosition = (int)(friend.Score - logicalLevelStartPosition) - 1;
                    bool isOnBridge = IsLogicalPositionOnBridge(logicalFriendPosition);

                    var section = _sectionMap.GetSectionForLogicalPosition(logicalFriendPosition);
                    var friendWorldPos = section.GetWorldPosition(0, logicalFriendPosition - section.LogicalStartPosition);

                    MapElementFriendScore mapElement = new MapElementFriendScore(isOnBridge);
                    mapElement.SetPrefab(_friendScoreDisplayPrefab, section.CurrentCurve.Direction, friend.Avatar, (int)friend.Score);
                    _gameplayLayout.AddElementDistanceFunctionsOnly(mapElement, friendWorldPos, logicalFriendPosition, true, true);
                }
            }
        }
    }

    private bool IsLogicalPositionOnBridge(int logicalPosition)
    {
        // With no registered bridges, no position is on a bridge.
        if(_bridgePositions == null) return false;
    
        foreach (int pos in _bridgePositions)
        {
            // A position counts as on a bridge for the four positions starting at a registered
            // bridge position.
            if (logicalPosition - pos >= 0 && logicalPosition - pos < 4)
            {
                return true;
            }
        }

        return false;
    }

    public void RegisterBridgePosition(int logicalBridgePosition)
    {
        if (_bridgePositions == null)
            _bridgePositions = new List<int>();
    
        _bridgePositions.Add(logicalBridgePosition);
    }
}
