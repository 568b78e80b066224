/*
 * Marker attribute with no data for a property drawer to recognise.
 */
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class SortingLayerAttribute : PropertyAttribute
    {
        public SortingLayerAttribute()
        {
        }
    }
}
