using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// Holds the game's prefabs and makes the level's objects from them.
    /// </summary>
    public class Factory : MonoBehaviour
    {
        private static Factory m_instance;

        public static Factory Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<Factory>();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Dungeon pictures, indexed by dungeon id.
        /// </summary>
        public Transform[] m_dungeonSprites;
    }
}
