/*
 * Property attribute storing an object Type and a folder path, which defaults to "Assets" when
 * only the type is given.
 */
using System;
using UnityEngine;

public class SelectObjectAttribute : PropertyAttribute
{
    public Type m_Type;
    public string m_Path;

    public SelectObjectAttribute( Type i_Type )
    {
        m_Type = i_Type;
        m_Path = "Assets";
    }

    public SelectObjectAttribute( Type i_Type, string i_Path )
    {
        m_Type = i_Type;
        m_Path = i_Path;
    }
}
