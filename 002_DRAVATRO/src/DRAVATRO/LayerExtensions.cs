/*
 * Moves a whole hierarchy to one layer: the transform's GameObject and every descendant, e.g. a
 * character model shown in the result screen on the UI layer.
 */
using UnityEngine;

namespace DRAVATRO
{
    public static class LayerExtensions
    {
        public static void SetLayerRecursive(this Transform i_Transform, int i_Layer)
        {
            i_Transform.gameObject.layer = i_Layer;
            foreach (Transform child in i_Transform)
            {
                child.SetLayerRecursive(i_Layer);
            }
        }
    }
}
