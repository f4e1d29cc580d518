/*
 * An empty MonoBehaviour; BuildLevel puts one under the level's inactive prefabs holder.
 */
using UnityEngine;

namespace LevelObjects
{
    public class DestructibleEnvPoolObj : MonoBehaviour
    {
    }
}
