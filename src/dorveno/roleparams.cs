using System.Collections.Generic;
using System.Linq;

namespace dorveno
{
    public enum EParamType
    {
        HP,
        MOVE_SPEED,
        DAMAGE_MULT,
        DAMAGE,
        ATTACK_COOLDOWN,
    }

    /// <summary>
    /// One value of a tank, with its maximum and the value a revive sets it back to. A copy is
    /// read with GetParam and written back with SetParam.
    /// </summary>
    public struct Param
    {
        public string m_strName;
        public int m_iVal;
        public int m_iMaxVal;
        public int m_iReviveValue;
    }

    public class roleparams
    {
        private Dictionary<EParamType, Param> m_params = new Dictionary<EParamType, Param>();

        public void Clear()
        {
            m_params.Clear();
        }

        public void AddRoleParam(EParamType type, string name, int value, int maxValue, int reviveValue)
        {
            m_params[type] = new Param { m_strName = name, m_iVal = value, m_iMaxVal = maxValue, m_iReviveValue = reviveValue };
        }

        public Param GetParam(EParamType type)
        {
            return m_params[type];
        }

        public void SetParam(EParamType type, Param param)
        {
            m_params[type] = param;
        }

        /// <summary>
        /// Every value goes back to its revive value.
        /// </summary>
        public void Revive()
        {
            foreach (EParamType type in m_params.Keys.ToList())
            {
                Param p = m_params[type];
                p.m_iVal = p.m_iReviveValue;
                m_params[type] = p;
            }
        }
    }
}
