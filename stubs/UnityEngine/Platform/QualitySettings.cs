// Stand-in for UnityEngine.QualitySettings (Unity cannot be had here): the game's three quality levels; the level set is kept and read back, nothing is rendered differently.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] _names = { "Low", "Medium", "High" };
        static int _level = _names.Length - 1;

        public static string[] names { get { return (string[])_names.Clone(); } }

        public static int GetQualityLevel() { return _level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = Mathf.Clamp(index, 0, _names.Length - 1);
        }
    }
}
