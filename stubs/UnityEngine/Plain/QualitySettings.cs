// Stand-in for UnityEngine.QualitySettings (Unity engine): keeps the quality level.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int _level;

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = index;
        }
    }
}
