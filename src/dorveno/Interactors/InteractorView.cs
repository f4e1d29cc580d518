using UnityEngine;

namespace dorveno.Interactors
{
    /// <summary>
    /// Marks a scene object as taking part in the interactor with this id.
    /// </summary>
    public class InteractorView : MonoBehaviour
    {
        public int InstanceId;
    }
}
