/*
 * Keeps the current level's score and the coin and diamond counts, raising events when the score
 * or coins change. The total score is the level score plus the summed lengths of all earlier
 * levels. Every score change writes the larger of the total and the stored value to the cloud
 * highscore. The value stored before the record was beaten is remembered, so NewHighscore compares
 * against it and not against the value just written.
 */
using System;
using CloudOnce;
using THUtils;

public class ScoreManager : Singleton<ScoreManager>
{
    public event Action ScoreChanged;
    public event Action CoinCollected;

    private bool _levelFinished;

    private uint _highscoreBefore;

    public int ScoreLevel { get; private set; }

    public int ScoreTotal
    {
        get { return LevelStartScore + ScoreLevel; }
    }

    public int CoinCount { get; private set; }

    public int DiamondCount { get; private set; }

    public bool NewHighscore { get; private set; }

    /// <summary>
    /// Sums the lengths of levels 0 through LevelNumber-1. For example, level number 2 adds the
    /// lengths of levels 0 and 1, and level 0 gives 0.
    /// </summary>
    private static int LevelStartScore
    {
        get
        {
            int levelNumber = Singleton<_WildCity.Map.MapManager>.Instance.Parameters.LevelNumber;
            int score = 0;
            for (int i = 0; i < levelNumber; i++)
            {
                score += DifficultyManager.GetLevelLengthForLevel(i);
            }
            return score;
        }
    }

    public void AddScore(int score)
    {
        // Once FinishedLevel has run, further points are ignored; nothing here clears the flag
        // again.
        if (_levelFinished)
        {
            return;
        }

        ScoreLevel += score;
        OnScoreChanged();
    }

    public void FinishedLevel(int levelLength)
    {
        // The level score is replaced by the full level length, whatever points had been added so
        // far.
        ScoreLevel = levelLength;
        _levelFinished = true;
        OnScoreChanged();
    }

    public void OnCoinCollected()
    {
        CoinCount++;
        if (CoinCollected != null)
        {
            CoinCollected();
        }
    }

    public void DiamondCollected()
    {
        DiamondCount++;
    }

    public void SetMaxCoins(int coins)
    {
    }

    public void AddMaxCoins(int coins)
    {
    }

    private void OnScoreChanged()
    {
        int scoreTotal = ScoreTotal;
        // The stored highscore is re-read only until it is beaten. For example, stored 500 and
        // total 520 set the flag and write 520; a later total of 530 still compares against 500.
        if (!NewHighscore)
        {
            _highscoreBefore = CloudVariables.Highscore;
        }

        NewHighscore = scoreTotal > _highscoreBefore;
        CloudVariables.Highscore = (uint) Math.Max(scoreTotal, _highscoreBefore);

        if (ScoreChanged != null)
        {
            ScoreChanged();
        }
    }
}
