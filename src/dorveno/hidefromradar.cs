/*
 * Turns this object's box collider into a trigger, hides any tankobject from the radar while it is
 * inside, and shows it again when it leaves. Colliders without a tankobject component on the same
 * GameObject are ignored.
 */
using UnityEngine;
using UnityEngine.Analytics;


namespace dorveno
{
    [RequireComponent(typeof(BoxCollider))]
    public class hidefromradar : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            BoxCollider col = GetComponent<BoxCollider>();
            col.isTrigger = true;
        }
        void OnTriggerEnter(Collider col)
        {
            tankobject tobj = col.GetComponent<tankobject>();
            if (tobj == null)
            {
                return;
            }
            tobj.HideFromRadar(true);
        }

        void OnTriggerExit(Collider col)
        {
            tankobject tobj = col.GetComponent<tankobject>();
            if (tobj == null)
            {
                return;
            }
            tobj.HideFromRadar(false);
        }

        // Update is called once per frame
        void Update()
        {
           
        }
    }
}
