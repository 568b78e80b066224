/*
 * Stores a controller name and the allowed AnimatorControllerParameterType values, an empty array
 * when none are given, alongside NONE constants of 0 and "NONE".
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class ControllerParameterAttribute : PropertyAttribute
    {
        public const int NONE = 0;
        public const string NONE_STRING = "NONE";

        public string   m_ControllerName;
        public AnimatorControllerParameterType[] m_Types;

        public ControllerParameterAttribute( string i_ControllerName, params AnimatorControllerParameterType[] i_Type )
        {
            m_ControllerName = i_ControllerName;
            m_Types = i_Type;
        }
    }
}
