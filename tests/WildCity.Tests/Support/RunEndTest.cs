using System.Linq;
using _WildCity.Map;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace WildCity.Tests.Support
{
    // Base of the tests of a run's end (continue, results, pause) and of the intro.
    public abstract class RunEndTest : GameSceneTest
    {
        // Walks to the free path's tile on that row and stands there until the camera has left the animal behind; the
        // popup that explains this the first time is closed as the player closes it. Then the continue screen (from
        // row 10 on) or the results are up.
        protected static void DieAtRow(int row)
        {
            // First throws if the free path has no tile on that row.
            var tile = FreePath().First(t => Map.CurveMap.GetLogicalPositionForStreetWorlPos(t) == row);
            Xunit.Assert.True(WalkTo(tile), "the animal did not reach row " + row);
            Xunit.Assert.True(EngineLoop.RunUntil(() => Player.IsDead, 3000), "the camera did not catch the animal");
            // This waits up to 300 frames. If none of the three appears by then, the test goes on
            // anyway.
            EngineLoop.RunUntil(() => Scene.PopupManager.IsShown() || Scene.ContinueMenu.gameObject.activeSelf
                || Scene.ResultsMenu.gameObject.activeSelf, 300);
            // With no popup, the continue screen or the results came up directly.
            if (!Scene.PopupManager.IsShown()) return;
            EngineLoop.RunFor(0.5f);
            Click("PopupOkButton");
            EngineLoop.RunFor(1.5f);
        }

        // Walks to the row before the last and hops onto the last: the level is won; then the results are up.
        protected static void Win()
        {
            int length = Map.LevelLength;
            // Rows are counted from 0, so the last row is length - 1 and this is the row before
            // it. The tap below hops forward onto the last row.
            Xunit.Assert.True(WalkTo(FreePath().Last(t => Map.CurveMap.GetLogicalPositionForStreetWorlPos(t) == length - 2)));
            Tap();
            EngineLoop.RunFor(3f);
        }

        protected static bool Click(string name)
        {
            return EventSystem.Click(name);
        }

        protected static bool Shown(string name)
        {
            return GameObject.Find(name) != null;
        }

        protected static string Text(string name)
        {
            // This throws if the object is missing or has no Text.
            return GameObject.Find(name).GetComponent<Text>().text;
        }
    }
}
