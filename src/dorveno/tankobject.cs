using UnityEngine;

namespace dorveno
{
    /// <summary>
    /// What the player's and the enemies' tanks share: their vehicle, params, weapon, timed effect
    /// and radar marker.
    /// </summary>
    public class tankobject : sceneobject
    {
        public enum Effects
        {
            NULL,
            DOUBLEGUN,
            DOUBLEMONEY,
            DOUBLESPEED,
            DOUBLESPEEDGUN,
            ENEMYSLOW,
            REVIVE,
        }

        public int vehicleID;

        /// <summary>
        /// The child object that shows the tank on the radar.
        /// </summary>
        public GameObject radarMarker;

        private roleparams m_params = new roleparams();
        private Effects m_effect = Effects.NULL;
        private float m_effectEnd;

        public roleparams RoleParams
        {
            get { return m_params; }
        }

        public StaticData.weapon weapon { get; private set; }

        /// <summary>
        /// The effect added last, until its time is up; then NULL.
        /// </summary>
        public Effects activeEffect
        {
            get { return Time.time <= m_effectEnd ? m_effect : Effects.NULL; }
        }

        /// <summary>
        /// The effect lasts this much game time; REVIVE also revives the tank at once.
        /// </summary>
        public void AddEffect(Effects effect, float seconds)
        {
            m_effect = effect;
            m_effectEnd = Time.time + seconds;
            if (effect == Effects.REVIVE)
            {
                RoleParams.Revive();
            }
        }

        public void HideFromRadar(bool hide)
        {
            radarMarker.SetActive(!hide);
        }

        public bool TryPickUpWeapon(int weaponId)
        {
            StaticData.weapon w;
            if (!StaticDb.Instance.weapon.TryGetValue(weaponId, out w))
            {
                return false;
            }
            weapon = w;
            return true;
        }
    }
}
