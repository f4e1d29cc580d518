using System.Linq;
using UnityEngine;

namespace dorveno.wboglobal
{
    /// <summary>
    /// The player's data. Currencies, dungeon progress, wins and bought dungeons live in PlayerPrefs
    /// and outlast the program once Save is called; the selection and energy last one run.
    /// </summary>
    public static class GData
    {
        public static int goldcube
        {
            get { return PlayerPrefs.GetInt("goldcube", 0); }
            set { PlayerPrefs.SetInt("goldcube", value); }
        }

        public static int silvercoin
        {
            get { return PlayerPrefs.GetInt("silvercoin", 0); }
            set { PlayerPrefs.SetInt("silvercoin", value); }
        }

        public static int energy { get; set; }

        /// <summary>
        /// Index of the selected item in the dungeon list.
        /// </summary>
        public static int selectedDungeonID { get; set; }

        public static int selectedDungeonDBID { get; set; }

        public static int selectedSeasonDBID = (int)StaticDb.Instance.seasons.Keys.Min();

        public static int getDungeonProgress(int id) { return PlayerPrefs.GetInt("progress_" + id, 0); }

        public static void setDungeonProgress(int id, int wave) { PlayerPrefs.SetInt("progress_" + id, wave); }

        public static int getDungeonWins(int id) { return PlayerPrefs.GetInt("wins_" + id, 0); }

        private static bool isDungeonBought(int id) { return PlayerPrefs.GetInt("bought_" + id, 0) == 1; }

        /// <summary>
        /// Three stars once wins reach winsForNextUnlock, fewer on the way.
        /// </summary>
        public static int getStarCount(int wins, int winsForNextUnlock)
        {
            return wins * 3 / winsForNextUnlock;
        }

        /// <summary>
        /// Buys the selected dungeon at its price when both currencies are enough and it isn't bought
        /// yet, and saves. True only when it bought.
        /// </summary>
        public static bool TryBuyDungeon()
        {
            StaticData.dungeon d = StaticDb.Instance.dungeon[selectedDungeonDBID];
            if (isDungeonBought(selectedDungeonDBID) || !isEnoughGoldCubes(d.price_ingoldcube.Value) || !isEnoughSilverCoins(d.price_insilvercoin.Value))
            {
                return false;
            }
            RemoveGoldCubes(d.price_ingoldcube.Value);
            RemoveSilverCoins(d.price_insilvercoin.Value);
            PlayerPrefs.SetInt("bought_" + selectedDungeonDBID, 1);
            Save();
            return true;
        }

        public static bool isEnoughGoldCubes(int count) { return goldcube >= count; }

        public static bool isEnoughSilverCoins(int count) { return silvercoin >= count; }

        public static void RemoveGoldCubes(int count) { goldcube -= count; }

        public static void RemoveSilverCoins(int count) { silvercoin -= count; }

        public static void ClearEnergy() { energy = 0; }

        public static void AddEnergyCoins(int count) { energy += count; }

        public static void Save() { PlayerPrefs.Save(); }
    }
}
