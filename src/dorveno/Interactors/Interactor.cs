using UnityEngine;

namespace dorveno.Interactors
{
    /// <summary>
    /// A timed interaction on scene objects. Start puts a view carrying its id under each object;
    /// Update ends it once its time has passed.
    /// </summary>
    public class Interactor
    {
        private static int m_lastId;
        private float m_seconds;
        private float m_endTime;

        public Interactor(float seconds, params sceneobject[] objects)
        {
            m_seconds = seconds;
            itobjs = objects;
        }

        public int InstanceId { get; private set; }

        public sceneobject[] itobjs { get; private set; }

        public bool IsEnd { get; private set; }

        public void Start()
        {
            InstanceId = ++m_lastId;
            m_endTime = Time.time + m_seconds;
            foreach (sceneobject so in itobjs)
            {
                GameObject view = new GameObject("interactor " + InstanceId);
                view.AddComponent<InteractorView>().InstanceId = InstanceId;
                view.transform.SetParent(so.transform, false);
            }
        }

        public void Update()
        {
            if (Time.time >= m_endTime)
            {
                IsEnd = true;
            }
        }

        public void End()
        {
            IsEnd = true;
        }
    }
}
