/*
 * Holds the three monsters and the list of those whose players are playing. Awake fills the full
 * list in the order m_Lizzie, m_George, m_Ralph, which matches player IDs One, Two and Three.
 * Start builds the active list and rebuilds it on every join, respawn, death, jackpot or quit
 * message. CameraController reads ActiveMonsters every frame.
 */
using System.Collections.Generic;
using DRAVATRO;
using GarleRex;
using UnityEngine;
using UnityEngine.Events;

public class GameData : Singleton<GameData>
{
  [SerializeField]
  private Monster m_George;

  [SerializeField]
  private Monster m_Lizzie;

  [SerializeField]
  private Monster m_Ralph;

  private List<Monster> m_Monsters = new List<Monster>();

  /// <summary>
  /// Replaced by a new list on each rebuild, so a reference taken earlier keeps the old contents.
  /// </summary>
  private List<Monster> m_ActiveMonsters = new List<Monster>();

  public List<Monster> Monsters
  {
    get { return this.m_Monsters; }
  }

  public List<Monster> ActiveMonsters
  {
    get { return this.m_ActiveMonsters; }
  }

  public Monster George
  {
    get { return this.m_George; }
  }

  public Monster Lizzie
  {
    get { return this.m_Lizzie; }
  }

  public Monster Ralph
  {
    get { return this.m_Ralph; }
  }

  #region Mono

  public override void Awake()
  {
    base.Awake();
    Init();
  }

  private void Start()
  {
    SetActiveMonster();
    
    // Added after the first rebuild and removed in OnDestroy with the same handlers.
    EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerJoin);
    EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), PlayerRespawn);
    EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerDeath.ToString(), PlayerDeath);
    EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJackpot.ToString(), PlayerJackpot);
    EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), PlayerQuit);
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
    
    EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), PlayerJoin);
    EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerRespawn.ToString(), PlayerRespawn);
    EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerDeath.ToString(), PlayerDeath);
    EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJackpot.ToString(), PlayerJackpot);
    EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerQuit.ToString(), PlayerQuit);
  }
  #endregion

  private void Init()
  {
    m_Monsters.Add(m_Lizzie);
    m_Monsters.Add(m_George);
    m_Monsters.Add(m_Ralph);
  }

  /// <summary>
  /// Any ID other than Two or Three, including One, falls to the default label and returns
  /// m_Lizzie.
  /// </summary>
  public Monster GetMonsterByID(ID i_ID)
  {
    Monster l_Monster;

    switch (i_ID)
    {
      default:
      case ID.One:
        l_Monster = this.m_Lizzie;
        break;
      case ID.Two:
        l_Monster = this.m_George;
        break;
      case ID.Three:
        l_Monster = this.m_Ralph;
        break;
    }

    return l_Monster;
  }

  /// <summary>
  /// Checks health only, even when that monster's player is not playing.
  /// </summary>
  public bool IsMonsterAlive(ID i_ID)
  {
    Monster l_Monster = GetMonsterByID(i_ID);
    if (l_Monster.Health > 0)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Applies the health test to the active list only, so monsters of players not playing are never
  /// counted.
  /// </summary>
  public int AliveMonstersCount()
  {
    return m_ActiveMonsters.Enumerate((monster => monster.Health > 0));
  }

  private void SetActiveMonster()
  {
    m_ActiveMonsters = new List<Monster>();
    // Without an ApplicationManager, the active list stays empty and no monster object is enabled
    // or disabled.
    if (ApplicationManager.Exists())
    {
      for (int i = 0; i < m_Monsters.Count; i++)
      {
        ID l_ID = ID.One;
        // Indexes 0, 1 and 2 map to IDs One, Two and Three. This matches GetMonsterByID only
        // because Init adds the monsters in that order.
        switch (i)
        {
          case 0:
            l_ID = ID.One;
            break;
          case 1:
            l_ID = ID.Two;
            break;
          case 2:
            l_ID = ID.Three;
            break;
        }

        bool l_IsPlaying = ArcadeManager.Instance.IsPlayerPlaying(l_ID);
        // Also enables or disables each monster's object to match whether its player is playing.
        m_Monsters[i].gameObject.SetActive(l_IsPlaying);
        if (l_IsPlaying)
        {
          m_ActiveMonsters.Add(m_Monsters[i]);
        }
      }
    }
  }

  private void PlayerJoin(ID i_ID)
  {
    // Rebuilds first so the joining monster's object is active, then restores that monster.
    SetActiveMonster();
    GetMonsterByID(i_ID).Restore();
  }

  private void PlayerRespawn(ID i_ID)
  {
    // Respawn, death, jackpot and quit only rebuild the list from ArcadeManager's current player
    // state.
    SetActiveMonster();
  }

  private void PlayerDeath(ID i_ID)
  {
    SetActiveMonster();
  }

  private void PlayerJackpot(ID i_ID)
  {
    SetActiveMonster();
  }

  private void PlayerQuit(ID i_ID)
  {
    SetActiveMonster();
  }


}
