/*
 * Turns the current level number and the player's stored progress into a difficulty factor between
 * 0 and 1. It uses that factor to pick level length, curviness, curve spacing, star times and
 * random values from DifficultySettings. Derived values are cached in static fields that treat a
 * negative value or null as stale. ClearCachedValues resets them and needs to run before reading
 * for a level, because the number fields start at 0, which counts as valid. The GetRandom,
 * GetRange and GetValue overloads map the factor through a section curve in GetLerp and
 * interpolate from an easy bound to a hard bound.
 */
using System;
using AdvancedInspector;
using THUtils;
using UnityEngine;
using Random = UnityEngine.Random;
using RangeInt = AdvancedInspector.RangeInt;

public static class DifficultyManager
{
    /// <summary>
    /// When set, DifficultyFactor returns it directly and skips the cache.
    /// </summary>
    public static float? DifficultyFactorEditorOverride = null;

    private static float _difficultyFactorCached;

    /// <summary>
    /// Players whose LevelReached is at or above this get no dynamic adjustment; the weight falls
    /// linearly to 0 at this level.
    /// </summary>
    public static int MaxDynamicDifficultyLevel = 75;

    private static int _levelLengthCached;

    private static float _playerPathCurvinessCached;

    private static RangeInt? _curveDistanceCached = null;

    /// <summary>
    /// Straight line from (0,0) to (1,1), so using it leaves the factor unchanged.
    /// </summary>
    private static readonly AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

    public static float DifficultyFactor
    {
        get
        {
            if (DifficultyFactorEditorOverride.HasValue)
            {
                return DifficultyFactorEditorOverride.Value;
            }

            if (_difficultyFactorCached < 0f)
            {
                // Worked example with a linear global curve: level 50 of MaxDifficultyInLevel 100
                // gives 0.5; LevelReached 30 gives weight 1 - 30/75 = 0.6; a stored multiplier of
                // 1.5 adds 0.6 × 0.5 = 0.3, so the factor is 0.8. A multiplier below 1 lowers it,
                // and the sum is clamped to 0..1.
                _difficultyFactorCached =
                    Mathf.Clamp01(Singleton<_WildCity.Map.MapManager>.Instance.Parameters.LevelNumber / (float) DifficultySettings.Instance.MaxDifficultyInLevel);
                _difficultyFactorCached = DifficultySettings.Instance.GlobalDifficultyCurve.Evaluate(_difficultyFactorCached);
                
                float dynamicDifficultyWeight = Mathf.Clamp(1f - CloudOnce.CloudVariables.LevelReached / (float) MaxDynamicDifficultyLevel, 0f, 1f);
                float dynamicDifficultyMultiplier = dynamicDifficultyWeight * (GetClampedDynamicDifficulty() - 1f);
                
                _difficultyFactorCached = Mathf.Clamp(_difficultyFactorCached + dynamicDifficultyMultiplier, 0f, 1f);

                if (Application.isPlaying)
                {
                    Debug.Log("Difficulty: " + _difficultyFactorCached * 100f + "% - Level Length: " + LevelLength + " - Dynamic Difficulty Multiplier: " + dynamicDifficultyMultiplier);
                }
            }

            return _difficultyFactorCached;
        }
    }

    public static float GetClampedDynamicDifficulty()
    {
        // Bounds the stored multiplier to 0.5..2, so DifficultyFactor's adjustment stays between
        // -0.5 and +1 before weighting.
        return Mathf.Clamp(CloudOnce.CloudVariables.DynamicDifficultyMultiplier, 0.5f, 2f);
    }
    
    public static int GetLevelLengthForLevel(int level)
    {
        if (level <= DifficultySettings.Instance.MaxDifficultyInLevel)
        {
            return Mathf.RoundToInt(DifficultySettings.Instance.LevelLengthCurve.Evaluate(level));
        }

        // Past MaxDifficultyInLevel the curve is read only at that level, and length grows
        // linearly from there; with the default settings, level 120 gives 150 + 20 × 0.5 = 160.
        return Mathf.RoundToInt(DifficultySettings.Instance.LevelLengthCurve.Evaluate(DifficultySettings.Instance.MaxDifficultyInLevel) + (level - DifficultySettings.Instance.MaxDifficultyInLevel) * DifficultySettings.Instance.LevelLengthMultiplicatorAfterMaxLevel);
    }

    public static int LevelLength
    {
        get
        {
            if (_levelLengthCached < 0)
            {
                _levelLengthCached = GetLevelLengthForLevel(Singleton<_WildCity.Map.MapManager>.Instance.Parameters.LevelNumber);
            }

            return _levelLengthCached;
        }
    }

    public static float PlayerPathCurvinessPercent
    {
        get
        {
            if (_playerPathCurvinessCached < 0f)
            {
                _playerPathCurvinessCached = DifficultySettings.Instance.PlayerPathCurviness.Evaluate(DifficultyFactor) * 100f;
            }

            return _playerPathCurvinessCached;
        }
    }

    public static RangeInt CurveDistance
    {
        get
        {
            if (_curveDistanceCached == null)
            {
                // An override for the exact level number wins over everything else and is cached
                // too.
                for (var i = 0; i < DifficultySettings.Instance.CurveDistanceOverrides.Length; i++)
                {
                    if (DifficultySettings.Instance.CurveDistanceOverrides[i].Level == Singleton<_WildCity.Map.MapManager>.Instance.Parameters.LevelNumber)
                    {
                        _curveDistanceCached = DifficultySettings.Instance.CurveDistanceOverrides[i].CurveDistance;
                        return _curveDistanceCached.Value;
                    }
                }

                if (Singleton<_WildCity.Map.MapManager>.Instance.Parameters.LevelNumber < DifficultySettings.Instance.StartCurvesInLevel)
                {
                    // Before StartCurvesInLevel both bounds are int.MaxValue, the largest spacing
                    // an int allows.
                    _curveDistanceCached = new RangeInt(int.MaxValue, int.MaxValue);
                }
                else
                {
                    _curveDistanceCached = GetRange(DifficultySettings.Instance.EasyCurveDistance, DifficultySettings.Instance.HardCurveDistance, _curve);
                }
            }

            return _curveDistanceCached.Value;
        }
    }

    public static AnimationCurve DefaultDifficultyCurve { get { return _curve; } }

    public static float ThreeStarsTime
    {
        get
        {
            // The highscore multiplier is read at the level's fraction of MaxDifficultyInLevel,
            // not at DifficultyFactor; two-star and one-star times scale this result.
            float multiplier =
                DifficultySettings.Instance.LengthTimeHighscoreMultiplier.Evaluate(
                    Mathf.Clamp01((float) Singleton<_WildCity.Map.MapManager>.Instance.Parameters.LevelNumber / DifficultySettings.Instance.MaxDifficultyInLevel));
            return LevelLength * multiplier;
        }
    }

    public static float TwoStarsTime
    {
        get { return ThreeStarsTime * DifficultySettings.Instance.TwoStarsMultiplier; }
    }

    public static float OneStarsTime
    {
        get { return ThreeStarsTime * DifficultySettings.Instance.OneStarsMultiplier; }
    }

    public static float GetLerp(AnimationCurve sectionCurve)
    {
        float sectionLerp = sectionCurve.Evaluate(DifficultyFactor);
        // Equals sectionLerp except when DifficultyFactor is 0: then 0 times an infinite or NaN
        // quotient yields NaN, which becomes 0 below.
        float lerp = DifficultyFactor * (sectionLerp / DifficultyFactor);

        if (float.IsNaN(lerp))
        {
            lerp = 0f;
        }

        return lerp;
    }

    public static float GetRandom(RangeFloat min, RangeFloat max, AnimationCurve sectionCurve)
    {
        float lerp = GetLerp(sectionCurve);
        // Each end of the range moves on its own from the easy range to the hard range; for
        // example min (20, 70), max (10, 40) and lerp 0.5 give 15..55.
        float lowerRange = Mathf.Lerp(min.min, max.min, lerp);
        float upperRange = Mathf.Lerp(min.max, max.max, lerp);

        return Random.Range(lowerRange, upperRange);
    }

    public static float GetRandom(RangeFloat min, RangeFloat max)
    {
        return GetRandom(min, max, _curve);
    }

    public static int GetRandom(RangeInt min, RangeInt max, AnimationCurve sectionCurve)
    {
        float lerp = GetLerp(sectionCurve);
        float lowerRange = Mathf.Lerp(min.min, max.min, lerp);
        float upperRange = Mathf.Lerp(min.max, max.max, lerp);

        return Mathf.RoundToInt(Random.Range(lowerRange, upperRange));
    }

    public static int GetRandom(RangeInt min, RangeInt max)
    {
        return GetRandom(min, max, _curve);
    }

    public static RangeFloat GetRange(RangeFloat min, RangeFloat max, AnimationCurve sectionCurve)
    {
        float lerp = GetLerp(sectionCurve);
        float lowerRange = Mathf.Lerp(min.min, max.min, lerp);
        float upperRange = Mathf.Lerp(min.max, max.max, lerp);

        return new RangeFloat(lowerRange, upperRange);
    }

    public static RangeFloat GetRange(RangeFloat min, RangeFloat max)
    {
        return GetRange(min, max, _curve);
    }

    public static RangeInt GetRange(RangeInt min, RangeInt max, AnimationCurve sectionCurve)
    {
        float lerp = GetLerp(sectionCurve);
        float lowerRange = Mathf.Lerp(min.min, max.min, lerp);
        float upperRange = Mathf.Lerp(min.max, max.max, lerp);

        return new RangeInt(Mathf.RoundToInt(lowerRange), Mathf.RoundToInt(upperRange));
    }

    public static RangeInt GetRange(RangeInt min, RangeInt max)
    {
        return GetRange(min, max, _curve);
    }

    public static float GetValue(float min, float max, AnimationCurve sectionCurve)
    {
        float lerp = GetLerp(sectionCurve);
        return Mathf.Lerp(min, max, lerp);
    }

    public static float GetValue(float min, float max)
    {
        return GetValue(min, max, _curve);
    }

    public static void ClearCachedValues()
    {
        // Negative values and null mark the caches stale, so the next read recomputes from the
        // current level and settings.
        _difficultyFactorCached = -1f;
        _levelLengthCached = -1;
        _playerPathCurvinessCached = -1f;
        _curveDistanceCached = null;
    }
}
