/*
 * An empty MonoBehaviour; BuildLevel adds one to the level's MiniMap object.
 */
using UnityEngine;

namespace UI.MiniMap
{
    public class View : MonoBehaviour
    {
    }
}
