/*
 * Marker attribute with no data for a property drawer to recognise.
 */
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
        public EnumFlagsAttribute()
        {
        }
    }
}
