/*
 * Thin string helpers: Enum.Parse by exact, case-sensitive name, which throws on unknown names,
 * and a null-or-empty test that can be called on a null reference.
 */
using System;

namespace GarleRex {

public static class StringExtensions {

  public static T ParseToEnum <T> (
      // ReSharper disable once InconsistentNaming
      this string i_Instance ) =>
      (T)Enum.Parse ( typeof (T), i_Instance );

  public static bool IsNullOrEmpty (
      // ReSharper disable once InconsistentNaming
      this string i_Instance ) =>
      string.IsNullOrEmpty ( i_Instance );
}
}
