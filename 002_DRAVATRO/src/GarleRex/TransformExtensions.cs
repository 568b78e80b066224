/*
 * Resets transforms to identity local position, rotation and scale, and walks a transform's direct
 * children, either live by index or through a snapshot list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GarleRex {

public static class TransformExtensions {

  public static void Reset ( this Transform i_Instance ) {
    i_Instance.localPosition = Vector3.zero;
    i_Instance.localRotation = Quaternion.identity;
    i_Instance.localScale = Vector3.one;
  }

  public static void RecursiveReset ( this Transform i_Instance ) {
    i_Instance.Reset ();
    // Works depth-first: each transform is reset before its children are visited.
    i_Instance.ForEachChild ( RecursiveReset );
  }

  public static List <Transform>
  GetChildList ( this Transform i_Instance,
                 List <Transform> i_CacheList = null) {
    i_CacheList = i_CacheList ?? new List <Transform> ();
    i_CacheList.Clear ();
    // Capacity is set after Clear, when Count is 0, so shrinking a reused buffer is accepted.
    i_CacheList.Capacity = i_Instance.childCount;
    i_Instance.ForEachChild ( i_CacheList.Add );
    return i_CacheList;
  }

  /// <summary>
  /// childCount is read once, so an action that reparents a child shifts the remaining GetChild
  /// indices and can skip children or throw.
  /// </summary>
  public static void ForEachChild ( this Transform i_Instance,
                                    Action <Transform> i_Action ) {
    for ( int i = 0, i_end = i_Instance.childCount; i < i_end; ++i )
      i_Action ( i_Instance.GetChild ( i ) );
  }

  /// <summary>
  /// Takes a snapshot of the children first, so the action may detach them without disturbing the
  /// walk.
  /// </summary>
  public static void ForEachChildSafe ( this Transform i_Instance,
                                        Action <Transform> i_Action,
                                        List <Transform> i_CacheList = null) =>
      i_Instance.GetChildList ( i_CacheList ).ForEach ( i_Action );

  /// <summary>
  /// Uses the snapshot walk because SetParent removes each child from i_Instance while the loop is
  /// running.
  /// </summary>
  public static void
  ChangeChildsParent ( this Transform i_Instance,
                       Transform i_Target,
                       bool i_WorldPositionStays,
                       List <Transform> i_CacheList = null) =>
      i_Instance.ForEachChildSafe (
          child => child.SetParent ( i_Target, i_WorldPositionStays ) );
}
}
