using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// Tank view prefabs, indexed by vehicle id.
        /// </summary>
        public dorveno.TankView[] m_tanks;

        /// <summary>
        /// The prefabs InstanceObject makes copies of, by name ("player", "enemy").
        /// </summary>
        public Transform[] m_objects;

        private List<Transform> m_made = new List<Transform>();

        /// <summary>
        /// Drops what was made for the last level, destroying what still stands.
        /// </summary>
        public void Cleanup()
        {
            foreach (Transform t in m_made)
            {
                if (t != null)
                {
                    Destroy(t.gameObject);
                }
            }
            m_made.Clear();
        }

        public Transform InstanceObject(string name, Vector3 position)
        {
            Transform t = Instantiate(m_objects.First(o => o.name == name), position, new Quaternion(0, 0, 0, 1));
            m_made.Add(t);
            return t;
        }

        /// <summary>
        /// A copy of the effect, destroyed after that much game time.
        /// </summary>
        public Transform SpawnEffect(Transform prefab, Vector3 position, Quaternion rotation, float seconds)
        {
            Transform t = Instantiate(prefab, position, rotation);
            m_made.Add(t);
            StartCoroutine(DestroyAfter(t, seconds));
            return t;
        }

        private IEnumerator DestroyAfter(Transform t, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (t != null)
            {
                Destroy(t.gameObject);
            }
        }
    }
}
