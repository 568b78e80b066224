/*
 * Provides Vector3 helpers that only work on values: component-wise product, approximate equality
 * by distance or per axis, single-axis and plane clamps, sign flips, axis replacement and
 * projection to Vector2. Every method returns a new vector. The receiver is a copy of the caller's
 * struct, so the caller's variable never changes.
 */
using UnityEngine;

namespace GarleRex {

public static class Vector3Extensions {

  public static Vector3 Multiply ( this Vector3 i_Instance,
                                   Vector3 i_Multiplier ) =>
      new ( i_Instance.x * i_Multiplier.x,
            i_Instance.y * i_Multiplier.y,
            i_Instance.z * i_Multiplier.z );

  /// <summary>
  /// The default precision, float.Epsilon, is the smallest positive float, so by default this is in
  /// effect an exact equality test. A precision of 0.01 accepts (0, 0, 0) against (0.006, 0, 0),
  /// which are 0.006 apart.
  /// </summary>
  public static bool ApproximateTo ( this Vector3 i_Instance,
                                     Vector3 i_Other,
                                     float i_Precision = float.Epsilon ) =>
      Vector3.Distance ( i_Instance, i_Other ) <= i_Precision;

  /// <summary>
  /// Checks each axis separately against its own precision through the float overload, and all
  /// three axes must pass.
  /// </summary>
  public static bool ApproximateTo ( this Vector3 i_Instance,
                                     Vector3 i_Other,
                                     Vector3 i_Precision ) =>
      i_Instance.x.ApproximateTo ( i_Other.x, i_Precision.x ) &&
      i_Instance.y.ApproximateTo ( i_Other.y, i_Precision.y ) &&
      i_Instance.z.ApproximateTo ( i_Other.z, i_Precision.z );

  /// <summary>
  /// Reads Minimum and Maximum from the range and clamps only x; y and z pass through unchanged.
  /// </summary>
  public static Vector3 ClampX ( this Vector3 i_Instance, Range <float> i_Bounds ) =>
      ClampX ( i_Instance, i_Bounds.Minimum, i_Bounds.Maximum );

  public static Vector3 ClampX ( this Vector3 i_Instance, float i_Minimum, float i_Maximum ) {
    Vector3 result = i_Instance;
    result.x = Mathf.Clamp ( result.x, i_Minimum, i_Maximum );
    return result;
  }

  public static Vector3 ClampY ( this Vector3 i_Instance, Range <float> i_Bounds ) =>
      ClampY ( i_Instance, i_Bounds.Minimum, i_Bounds.Maximum );

  public static Vector3 ClampY ( this Vector3 i_Instance, float i_Minimum, float i_Maximum ) {
    Vector3 result = i_Instance;
    result.y = Mathf.Clamp ( result.y, i_Minimum, i_Maximum );
    return result;
  }

  public static Vector3 ClampZ ( this Vector3 i_Instance, Range <float> i_Bounds ) =>
      ClampZ ( i_Instance, i_Bounds.Minimum, i_Bounds.Maximum );

  public static Vector3 ClampZ ( this Vector3 i_Instance, float i_Minimum, float i_Maximum ) {
    Vector3 result = i_Instance;
    result.z = Mathf.Clamp ( result.z, i_Minimum, i_Maximum );
    return result;
  }

  /// <summary>
  /// Clamps x to the rect's x span and y to its y span, and i_SetZ0 also sets z to 0. In a rect at
  /// (0, 0) of size (4, 4), (5, -2, 7) becomes (4, 0, 7), or (4, 0, 0) with the flag.
  /// </summary>
  public static Vector3 ClampXY ( this Vector3 i_Instance,
                                  Rect i_Bounds,
                                  bool i_SetZ0 = false ) {
    Vector3 result = i_Instance;
    result.x = Mathf.Clamp ( result.x, i_Bounds.xMin, i_Bounds.xMax );
    result.y = Mathf.Clamp ( result.y, i_Bounds.yMin, i_Bounds.yMax );
    if ( i_SetZ0 ) result.z = 0.0f;
    return result;
  }

  /// <summary>
  /// Here the rect's y span bounds z, so the rect's width maps to x and its height to z.
  /// </summary>
  public static Vector3 ClampXZ ( this Vector3 i_Instance,
                                  Rect i_Bounds,
                                  bool i_SetY0 = false ) {
    Vector3 result = i_Instance;
    result.x = Mathf.Clamp ( result.x, i_Bounds.xMin, i_Bounds.xMax );
    result.z = Mathf.Clamp ( result.z, i_Bounds.yMin, i_Bounds.yMax );
    if ( i_SetY0 ) result.y = 0.0f;
    return result;
  }

  /// <summary>
  /// Here the rect's x span bounds y, and its y span bounds z.
  /// </summary>
  public static Vector3 ClampYZ ( this Vector3 i_Instance,
                                  Rect i_Bounds,
                                  bool i_SetX0 = false ) {
    Vector3 result = i_Instance;
    result.y = Mathf.Clamp ( result.y, i_Bounds.xMin, i_Bounds.xMax );
    result.z = Mathf.Clamp ( result.z, i_Bounds.yMin, i_Bounds.yMax );
    if ( i_SetX0 ) result.x = 0.0f;
    return result;
  }

  /// <summary>
  /// Clamps each axis between the box's min and max corners. A point outside a unit cube centred at
  /// the origin lands on the cube's faces at ±0.5.
  /// </summary>
  public static Vector3 Clamp ( this Vector3 i_Instance, Bounds i_Bounds ) =>
      new ( Mathf.Clamp ( i_Instance.x, i_Bounds.min.x, i_Bounds.max.x ),
            Mathf.Clamp ( i_Instance.y, i_Bounds.min.y, i_Bounds.max.y ),
            Mathf.Clamp ( i_Instance.z, i_Bounds.min.z, i_Bounds.max.z ) );

  public static Vector3 FlipX ( this Vector3 i_Instance ) =>
      new ( -i_Instance.x, i_Instance.y, i_Instance.z );

  public static Vector3 FlipY ( this Vector3 i_Instance ) =>
      new ( i_Instance.x, -i_Instance.y, i_Instance.z );

  public static Vector3 FlipZ ( this Vector3 i_Instance ) =>
      new ( i_Instance.x, i_Instance.y, -i_Instance.z );

  /// <summary>
  /// Writing to the parameter leaves the caller's vector untouched because Vector3 is a struct
  /// passed by value; only the returned copy carries the new value.
  /// </summary>
  public static Vector3 ChangeX ( this Vector3 i_Instance, float i_X ) {
    i_Instance.x = i_X;
    return i_Instance;
  }

  public static Vector3 ChangeY ( this Vector3 i_Instance, float i_Y ) {
    i_Instance.y = i_Y;
    return i_Instance;
  }

  public static Vector3 ChangeZ ( this Vector3 i_Instance, float i_Z ) {
    i_Instance.z = i_Z;
    return i_Instance;
  }

  public static Vector3 ChangeXY ( this Vector3 i_Instance, float i_X, float i_Y ) {
    i_Instance.x = i_X;
    i_Instance.y = i_Y;
    return i_Instance;
  }

  public static Vector3 ChangeXZ ( this Vector3 i_Instance, float i_X, float i_Z ) {
    i_Instance.x = i_X;
    i_Instance.z = i_Z;
    return i_Instance;
  }

  public static Vector3 ChangeYZ ( this Vector3 i_Instance, float i_Y, float i_Z ) {
    i_Instance.y = i_Y;
    i_Instance.z = i_Z;
    return i_Instance;
  }

  /// <summary>
  /// The implicit conversion keeps x and y and drops z; the XZ and YZ versions keep those axes
  /// instead.
  /// </summary>
  public static Vector2 XYToVector2 ( this Vector3 i_Instance ) => i_Instance;

  public static Vector2 XZToVector2 ( this Vector3 i_Instance ) => new ( i_Instance.x, i_Instance.z );

  public static Vector2 YZToVector2 ( this Vector3 i_Instance ) => new ( i_Instance.y, i_Instance.z );
}
}
