/*
 * Empty PropertyAttribute marked obsolete; it holds no data or behaviour of its own.
 */
using UnityEngine;


[System.Obsolete]
public class EnumFlagAttribute : PropertyAttribute {
}
