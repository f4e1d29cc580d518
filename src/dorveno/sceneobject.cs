/*
 * A script base, with no members, that tanks derive from.
 */
using UnityEngine;

namespace dorveno
{
    public class sceneobject : MonoBehaviour
    {
    }
}
