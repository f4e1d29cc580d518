using System;
using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// The player's spawn point at the base; it tells when the player's tank enters or leaves it.
    /// </summary>
    public class spawnpoint : MonoBehaviour
    {
        public event Action<Collider> OnTriggerIn;
        public event Action<Collider> OnTriggerOut;

        void OnTriggerEnter(Collider col)
        {
            if (col.GetComponent<dorveno.player>() != null && OnTriggerIn != null)
            {
                OnTriggerIn(col);
            }
        }

        void OnTriggerExit(Collider col)
        {
            if (col.GetComponent<dorveno.player>() != null && OnTriggerOut != null)
            {
                OnTriggerOut(col);
            }
        }
    }
}
