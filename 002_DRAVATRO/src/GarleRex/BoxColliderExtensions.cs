/*
 * Copies a Bounds' center and size onto a BoxCollider, which reads both in its own local space.
 */
using UnityEngine;

namespace GarleRex
{
    public static class BoxColliderExtensions
    {
        public static void SetBounds(this BoxCollider i_Instance, Bounds i_Bounds)
        {
            i_Instance.center = i_Bounds.center;
            i_Instance.size = i_Bounds.size;
        }
    }
}
