using UnityEngine;

namespace dorveno
{
    /// <summary>
    /// A pooled enemy tank. It waits inactive, with its view hidden, until ReRun; when its HP
    /// reaches 0 it dies once, hands its rewards to the level and goes back to the pool.
    /// </summary>
    public class enemy : tankobject
    {
        public int tankspeed;
        public int behaviorType;
        public bool isdeath;

        public int reward_ingoldecube;
        public int reward_insilvercoin;
        public int reward_inenergy;

        private TankView m_view;

        public void FirstInit(int vehicleId, TankView view)
        {
            vehicleID = vehicleId;
            m_view = view;
            m_view.gameObject.SetActive(false);
        }

        public void ReRun()
        {
            gameObject.SetActive(true);
            m_view.gameObject.SetActive(true);
        }

        void FixedUpdate()
        {
            if (!isdeath && RoleParams.GetParam(EParamType.HP).m_iVal <= 0)
            {
                isdeath = true;
                game.Instance.AddReward(reward_ingoldecube, reward_insilvercoin, reward_inenergy);
                m_view.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }
    }
}
