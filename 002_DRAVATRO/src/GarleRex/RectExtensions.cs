/*
 * Picks a random point inside a Rect, with both bounds included, and returns half its width and
 * height as extents.
 */
using UnityEngine;
using URandom = UnityEngine.Random;

namespace GarleRex {

public static class RectExtensions {

  public static Vector2 RandomPosition ( this Rect i_Instance ) =>
      new ( URandom.Range ( i_Instance.xMin, i_Instance.xMax ),
            URandom.Range ( i_Instance.yMin, i_Instance.yMax ) );

  public static Vector2 GetExtents ( this Rect i_Instance ) =>
      new ( i_Instance.width * .5f, i_Instance.height * .5f );
}
}
