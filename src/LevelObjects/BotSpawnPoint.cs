using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// Where enemies of the listed waves (wave ids) may spawn.
    /// </summary>
    public class BotSpawnPoint : MonoBehaviour
    {
        public int[] allowedWaves;
    }
}
