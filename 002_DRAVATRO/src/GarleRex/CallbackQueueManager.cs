/*
 * Defers callbacks and runs them in FIFO order, at most m_CallbackPerFrame per update tick, so the
 * work is spread over several frames. The singleton registers its tick with UpdateManager in
 * Awake. It removes the tick on destroy, if the manager still exists.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using UnityEngine;

namespace GarleRex {

public class CallbackQueueManager : Singleton <CallbackQueueManager> {

  public int m_CallbackPerFrame;
  private readonly Queue <Action> m_CallbackQueue = new ();

  public override void Awake () {
    base.Awake ();
    UpdateManager.Instance.RegisterListener ( OnUpdate );
  }

  private void OnUpdate () {
    if ( m_CallbackQueue.Count <= 0 )
      return;
    // The loop bound is fixed when the loop starts, so callbacks queued by a running callback wait
    // for a later tick. With 7 queued and a limit of 3, they run as 3, 3 and 1; a limit of 0 or
    // less runs none.
    for ( int i = 0, i_end = Mathf.Min ( m_CallbackQueue.Count,
                                         m_CallbackPerFrame );
          i < i_end; ++i ) {
      m_CallbackQueue.Dequeue ().Call ();
    }
  }

  public override void OnDestroy () {
    if ( UpdateManager.Exists () )
      UpdateManager.Instance.UnregisterListener ( OnUpdate );
    base.OnDestroy ();
  }

  public void RegisterCallback ( Action i_Callback ) =>
      m_CallbackQueue.Enqueue ( i_Callback );
}
}
