/*
 * Property attribute carrying one display-filter flag, false by default.
 */
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class SortedEnumAttribute : PropertyAttribute
    {
        public bool m_DisplayFilter;

        public SortedEnumAttribute( bool i_DisplayFilter = false )
        {
            m_DisplayFilter = i_DisplayFilter;
        }
    }
}
