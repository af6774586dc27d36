// Stand-in for UnityEngine.Assertions.Assert (Unity cannot be had here): a failed assertion is logged as LogType.Assert (Debug's log and Application.logMessageReceived) and does not throw, as in Unity by default.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Application.Log("Assertion failed. Value was False" + (message == null ? "" : "\n" + message), LogType.Assert, System.Environment.StackTrace);
        }
    }
}
