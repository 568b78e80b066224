/*
 * Provides a component-wise product and a rectangle clamp for Vector2, and lifts a Vector2 into
 * one of the three 3D planes.
 */
using UnityEngine;
using static UnityEngine.Mathf;

namespace GarleRex {

public static class Vector2Extensions {

  /// <summary>
  /// Builds the product as a Vector3 with z = 0 and converts it back; (2, 3) times (4, 0.5) gives
  /// (8, 1.5).
  /// </summary>
  public static Vector2 Multiply ( this Vector2 i_Instance,
                                   Vector2 i_Multiplier ) =>
      new Vector3 ( i_Instance.x * i_Multiplier.x,
                    i_Instance.y * i_Multiplier.y );

  public static Vector2 Clamp ( this Vector2 i_Instance,
                                Rect i_Constraints ) =>
      new ( Mathf.Clamp ( i_Instance.x, i_Constraints.xMin, i_Constraints.xMax ),
            Mathf.Clamp ( i_Instance.y, i_Constraints.yMin, i_Constraints.yMax ) );

  /// <summary>
  /// The implicit conversion puts the vector in the XY plane with z = 0. The XZ and YZ versions
  /// place it in those planes instead.
  /// </summary>
  public static Vector3 ToVector3XY ( this Vector2 i_Instance ) =>
      i_Instance;

  public static Vector3 ToVector3XZ ( this Vector2 i_Instance ) =>
      new ( i_Instance.x, 0.0f, i_Instance.y );

  public static Vector3 ToVector3YZ ( this Vector2 i_Instance ) =>
      new ( 0.0f, i_Instance.x, i_Instance.y );
}
}
