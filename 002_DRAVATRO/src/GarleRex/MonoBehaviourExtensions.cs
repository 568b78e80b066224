/*
 * Lets Unity's name-based Invoke and CancelInvoke take a delegate. Only the delegate's method name
 * is passed on and looked up on i_Intance, so the delegate's own target object plays no part.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GarleRex {

public static class MonoBehaviourExtensions {

  public static void Invoke ( this MonoBehaviour i_Intance,
                              Action i_Action,
                              float i_Time ) =>
      i_Intance.Invoke ( i_Action.Method.Name, i_Time );

  [UsedImplicitly]
  public static void CancelInvoke ( this MonoBehaviour i_Intance,
                                    Action i_Action ) =>
      i_Intance.CancelInvoke ( i_Action.Method.Name );
}
}
