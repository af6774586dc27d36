/*
 * Holds the tunable curves, ranges and multipliers that DifficultyManager reads to scale levels by
 * difficulty and level number.
 */
using System;
using AdvancedInspector;
using THUtils;
using UnityEngine;
using RangeInt = AdvancedInspector.RangeInt;

public class DifficultySettings : ScriptableSingleton<DifficultySettings>
{
    /// <summary>
    /// Replaces the computed curve spacing for the one level whose number equals Level.
    /// </summary>
    [Serializable]
    public class CurveDistanceOverride
    {
        public int Level;
        [RangeValue(10f, 200f)]
        public RangeInt CurveDistance = new RangeInt(20, 70);
    }

    public AnimationCurve GlobalDifficultyCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public AnimationCurve PlayerPathCurviness = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f),
        new Keyframe(1f, 1f, 1f, 1f));

    [Help(HelpType.Info, "LevelLength does not use the Difficuly Factor, it just uses the Level Number.")]
    public AnimationCurve LevelLengthCurve = new AnimationCurve(new Keyframe(0f, 30f), new Keyframe(100f, 150f));

    public CurveDistanceOverride[] CurveDistanceOverrides = new CurveDistanceOverride[0];

    public int StartCurvesInLevel = 10;

    [RangeValue(10f, 200f)]
    public RangeInt EasyCurveDistance = new RangeInt(20, 70);
    [RangeValue(10f, 200f)]
    public RangeInt HardCurveDistance = new RangeInt(20, 70);
    [RangeValue(10f, 200f)]
    public RangeInt EasyChillSectionDistance = new RangeInt(20, 70);
    [RangeValue(10f, 200f)]
    public RangeInt HardChillSectionDistance = new RangeInt(20, 70);

    /// <summary>
    /// Both default keys sit at time 1 with value 1, so the default multiplier is 1 wherever it is
    /// read.
    /// </summary>
    public AnimationCurve LengthTimeHighscoreMultiplier = new AnimationCurve(new Keyframe(1f, 1f),
        new Keyframe(1f, 1f));

    public float TwoStarsMultiplier = 1.5f;

    public float OneStarsMultiplier = 2f;

    /// <summary>
    /// Level at which DifficultyManager's base factor and highscore lookup reach 1; later levels
    /// keep growing in length by LevelLengthMultiplicatorAfterMaxLevel per level.
    /// </summary>
    public int MaxDifficultyInLevel = 100;
    public float LevelLengthMultiplicatorAfterMaxLevel = 0.5f;
}
