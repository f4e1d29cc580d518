/*
 * The player's tank: on Awake it registers HP and damage params from the vehicle row picked by
 * vehicleID. Each FixedUpdate it compares the HP share, position and the position change with what
 * it last reported, and raises the matching event only for values that changed. The first step
 * raises all three, because nothing has been tracked yet, and reports a zero move.
 */
using System;
using UnityEngine;

namespace dorveno
{
    /// <summary>
    /// The player's tank. Its params start from its vehicle's row. Each FixedUpdate it tells of a
    /// changed HP share, position or move vector (the position's change since the last step).
    /// </summary>
    public class player : tankobject
    {
        public Transform explosionEffect;

        public int currUpgrade_DAMAGE;
        public int currUpgrade_HP;

        public event Action<float> onChangeHP;
        public event Action<Vector3> onChangePosition;
        public event Action<Vector3> onChangeMoveVector;

        private bool m_tracked;
        private float m_hp;
        private Vector3 m_position;
        private Vector3 m_move;

        public StaticData.vehicle record
        {
            // Looked up on every read, so it follows any change to vehicleID.
            get { return StaticDb.Instance.vehicle[vehicleID]; }
        }

        void Awake()
        {
            // The vehicle's hardness is passed as all three values, so HP starts at its row value.
            RoleParams.AddRoleParam(EParamType.HP, "hp", record.hardness.Value, record.hardness.Value, record.hardness.Value);
            // Damage starts from the row's damage value, with 4000 as the middle argument.
            RoleParams.AddRoleParam(EParamType.DAMAGE, "damage", record.damage.Value, 4000, record.damage.Value);
        }

        void FixedUpdate()
        {
            Param hp = RoleParams.GetParam(EParamType.HP);
            // For example, 120 of a maximum of 240 gives a share of 0.5.
            float share = (float)hp.m_iVal / hp.m_iMaxVal;
            // There is no earlier position to compare on the first step, so the move is zero
            // there.
            Vector3 move = m_tracked ? transform.position - m_position : Vector3.zero;
            if (!m_tracked || share != m_hp)
            {
                m_hp = share;
                if (onChangeHP != null) onChangeHP(share);
            }
            if (!m_tracked || transform.position != m_position)
            {
                m_position = transform.position;
                if (onChangePosition != null) onChangePosition(m_position);
            }
            if (!m_tracked || move != m_move)
            {
                m_move = move;
                if (onChangeMoveVector != null) onChangeMoveVector(move);
            }
            m_tracked = true;
        }
    }
}
