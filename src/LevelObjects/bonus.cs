/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace LevelObjects
{
    public class bonus : MonoBehaviour
    {
    }
}
