/*
 * An empty MonoBehaviour; the Factory keeps one prefab of it per vehicle id.
 */
using UnityEngine;

namespace dorveno
{
    public class TankView : MonoBehaviour
    {
    }
}
