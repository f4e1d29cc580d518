using System;
using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// The player's base. Each FixedUpdate it tells of a changed HP share; 0 once destroyed.
    /// </summary>
    public class playerbase : MonoBehaviour
    {
        public int HP = 1000;
        public int maxHP = 1000;

        public event Action<float> onChangeHP;

        private float m_share = -1;

        void FixedUpdate()
        {
            float share = Math.Max(0, (float)HP / maxHP);
            if (share != m_share)
            {
                m_share = share;
                if (onChangeHP != null) onChangeHP(share);
            }
        }
    }
}
