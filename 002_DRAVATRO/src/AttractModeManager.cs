/*
 * Tracks whether the game is in its attract (demo) mode and leaves that mode for the menu. Leaving
 * retries itself every 0.2 seconds until the gameplay manager reports the demo loaded. It then
 * switches to the menu state, cancels the demo and loads the Navigation scene. At start it also
 * fills three index lists with shuffled sub-location orders.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

using DRAVATRO;
using System.Collections.Generic;

public class AttractModeManager : Singleton<AttractModeManager>
{
    public bool                                 InAttractMode                       { get; set; }
    

    private List<List<int>>                     m_SubLocationIndexByLocation;

    delegate void                               Function();

    public override void Awake()
    {
        base.Awake();
        m_SubLocationIndexByLocation = new List<List<int>>();
    }

    void Start()
    {
        PopulateSubLocationToPlay();
    }

    private void PopulateSubLocationToPlay()
    {
        m_SubLocationIndexByLocation.Clear();
        m_SubLocationIndexByLocation.Add(new List<int>());
        m_SubLocationIndexByLocation.Add(new List<int>());
        m_SubLocationIndexByLocation.Add(new List<int>());
        // Each list is shuffled in place by swapping position j with a random position from j to
        // the end. Random.Range with ints excludes the upper bound, so every order of the indices
        // is equally likely.
        for (int i = 0; i < m_SubLocationIndexByLocation.Count; ++i)
        {
            for (int j = 0; j < m_SubLocationIndexByLocation[i].Count; ++j)
                m_SubLocationIndexByLocation[i][j] = j;

            for (int j = 0; j < m_SubLocationIndexByLocation[i].Count; ++j)
            {
                int tmp = m_SubLocationIndexByLocation[i][j];
                int random = UnityEngine.Random.Range(j, m_SubLocationIndexByLocation[i].Count);
                m_SubLocationIndexByLocation[i][j] = m_SubLocationIndexByLocation[i][random];
                m_SubLocationIndexByLocation[i][random] = tmp;
            }
        }
    }

    public void       StopAttractMode()
    {
        if (!ArcadeGameplayManager.Instance.DemoModeloaded)
        {
            // Invoke calls this method by name, so renaming the method breaks the retry.
            Invoke("StopAttractMode", 0.2f);
        }
        else
        {
            // Outside the demo state nothing happens.
            if (ArcadeGameplayManager.Instance.CurrentState == ArcadeGameplayManager.State.DemoState)
            {
                ArcadeGameplayManager.Instance.ChangeState(ArcadeGameplayManager.State.MenuState);
                ArcadeGameplayManager.Instance.CancelDemo();
                SceneManager.LoadSceneAsync(SceneID.ID.Navigation.ToString());
            }
        }
    }

    public void       LoadAttractMode()
    {
        InAttractMode = true;
    }

    public void UnloadAttractMode()
    {
        if (ArcadeGameplayManager.Instance.m_QuitMenuToDemo)
        {
            // While the gameplay manager's quit-to-demo flag is set, the call is deferred. It is
            // repeated one frame after the flag clears.
            StartCoroutine(WaitAttractModeLoading(UnloadAttractMode));
            return;
        }
    }
    IEnumerator WaitAttractModeLoading(Function i_Function)
    {
        while (ArcadeGameplayManager.Instance.m_QuitMenuToDemo)
            yield return null;

        yield return null;

        i_Function();
    }
}
