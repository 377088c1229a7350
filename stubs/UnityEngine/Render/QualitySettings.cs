// Unity engine stand-in: QualitySettings and the old QualityLevel enum, data only: the level is stored, nothing is drawn.
namespace UnityEngine
{
    /// <summary>The six quality levels of Unity 2/3, lowest first.</summary>
    public enum QualityLevel
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3,
        Beautiful = 4,
        Fantastic = 5
    }

    /// <summary>The current quality level; changing it only changes the stored value.</summary>
    public static class QualitySettings
    {
        private static QualityLevel level = QualityLevel.Good;

        /// <summary>The current level (Good at start, as a new standalone player).</summary>
        public static QualityLevel currentLevel {
            get { return level; }
            set { SetQualityLevel((int)value); }
        }

        private const string LevelKey = "UnityGraphicsQuality";

        /// <summary>The level a new player's start has.</summary>
        internal static void Reset() { level = QualityLevel.Good; }

        /// <summary>Takes the level the player kept in its preferences, if any: the player's start.</summary>
        public static void LoadSaved() {
            if (PlayerPrefs.HasKey(LevelKey)) level = Clamp(PlayerPrefs.GetInt(LevelKey, (int)level));
        }

        /// <summary>Kept in the player preferences, as the player keeps it between starts.</summary>
        public static void SetQualityLevel(int index) {
            level = Clamp(index);
            PlayerPrefs.SetInt(LevelKey, (int)level);
        }

        /// <summary>One level up; stays at Fantastic.</summary>
        public static void IncreaseLevel() { level = Clamp((int)level + 1); }

        /// <summary>One level down; stays at Fastest.</summary>
        public static void DecreaseLevel() { level = Clamp((int)level - 1); }

        private static QualityLevel Clamp(int value) {
            if (value < (int)QualityLevel.Fastest) return QualityLevel.Fastest;
            if (value > (int)QualityLevel.Fantastic) return QualityLevel.Fantastic;
            return (QualityLevel)value;
        }
    }
}
