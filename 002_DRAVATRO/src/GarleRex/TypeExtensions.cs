/*
 * True when a type equals another or inherits it as a class; implemented interfaces do not count.
 */
using System;

namespace GarleRex {

public static class TypeExtensions {

  public static bool Is ( this Type i_Instance, Type i_Other ) =>
      i_Instance.IsSubclassOf ( i_Other ) || i_Instance == i_Other;
}
}
