/*
 * Property attribute holding a controller name string, plus shared NONE constants of 0 and "NONE".
 */
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class ControllerLayerAttribute : PropertyAttribute
    {
        public const int NONE = 0;
        public const string NONE_STRING = "NONE";

        public string m_ControllerName;

        public ControllerLayerAttribute( string i_ControllerPath )
        {
            m_ControllerName = i_ControllerPath;
        }
    }
}
