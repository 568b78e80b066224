/*
 * Keeps four per-player coin counts in memory, adds to them from I/O board coin events or from
 * test keys, takes credits off them, and writes them through a KaboomBackup after each change when
 * m_BackupCoins is set. Only when the board type is the four-feeder variant does Awake fetch the
 * board singleton. Start then attaches this class's private forwarders to it, so board events pass
 * through here (coins updating the counts first) and on to whatever the game registered. Every
 * hardware wrapper returns false or zero, or leaves its ref outputs alone, when no board object
 * exists. Awake must run before Start, because Start loads saved coins and tickets through the
 * backup object that Awake creates.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class KaboomManager : DRAVATRO.Singleton<KaboomManager>
{
    /// <summary>
    /// Only KaboomAdrioFxPlusFourFeeders makes Awake bind a board object; with any other value
    /// every hardware method below falls back to its default result.
    /// </summary>
    public enum KaboomBoard
    {
        KaboomAdrioFx,
        KaboomAdrioFxPlus,
        KaboomAdrioFxPlusTwoFeeders,
        KaboomAdrioFxPlusFourFeeders
    }
    public enum KaboomFeeder
    {
        First,
        Second,
        Both
    }

    public delegate void OnKeyEvent(KaboomButton.Button aun16Button);

    /// <summary>
    /// Arguments are the amounts just added per player, not running totals; KaboomOnCoinEvent
    /// passes its inputs straight through to subscribers.
    /// </summary>
    public delegate void OnCoinEvent(ushort aUn16CoinCount1, ushort aUn16CoinCount2, ushort aUn16CoinCount3, ushort aUn16CoinCount4);

    public delegate void OnFeederErrorEvent();

    public delegate void OnFeederEmptyEvent();

    /// <summary>
    /// Reports all four feeders' empty flags in one call, while OnFourFeedersIsEmptyEvent reports a
    /// single feeder by index.
    /// </summary>
    public delegate void OnFourFeedersEmptyEvent(bool b_Empty1, bool b_Empty2, bool b_Empty3, bool b_Empty4);

    public delegate void OnFourFeedersIsEmptyEvent(int iFeeder, bool b_Empty);

    private event OnKeyEvent m_OnKeyEvent = null;

    private event OnCoinEvent m_OnCoinEvent = null;

    private event OnFeederErrorEvent m_OnFeederErrorEvent = null;

    private event OnFeederEmptyEvent m_OnFeederEmptyEvent = null;

    private event OnFourFeedersEmptyEvent m_OnFourFeedersEmptyEvent = null;

    private event OnFourFeedersIsEmptyEvent m_OnFourFeedersIsEmptyEvent = null;

    /// <summary>
    /// Stays null unless m_KaboomBoard selects the four-feeder board, and every wrapper checks it
    /// before touching hardware.
    /// </summary>
    private KaboomAdrioFxPlusFourFeeders m_KaboomAdrioFxPlusFourFeeders = null;
    /// <summary>
    /// One store shared by the coin and ticket backups; each save clears its dictionary first, so
    /// it only holds the set last written or loaded.
    /// </summary>
    private KaboomBackup m_KaboomBackup = null;

    public KaboomBoard m_KaboomBoard;
    /// <summary>
    /// These flags gate persistence: when false, saves return false and loads leave counts and
    /// feeders untouched.
    /// </summary>
    public bool m_BackupCoins = false;
    public bool m_BackupTickets = false;

    /// <summary>
    /// Names passed to KaboomBackup.Save and Load for the two backup kinds.
    /// </summary>
    private const string s_CoinsFile = "ArcadeCoins";
    private const string s_TicketsFile = "ArcadeTickets";
    /// <summary>
    /// Per-player coin counts for players one to four, each 0 to 65535; the += in KaboomOnCoinEvent
    /// runs unchecked, so 65535 plus 1 gives 0.
    /// </summary>
    private ushort m_CointCount1 = 0;
    private ushort m_CointCount2 = 0;
    private ushort m_CointCount3;
    private ushort m_CointCount4;

    public override void Awake()
    {
        base.Awake();
        // Only counts 1 and 2 are reset here; counts 3 and 4 start at their field default of zero.
        m_CointCount1 = 0;
        m_CointCount2 = 0;

        m_KaboomAdrioFxPlusFourFeeders = null;

        m_OnKeyEvent = null;

        m_OnCoinEvent = null;

        m_OnFeederErrorEvent = null;

        m_OnFeederEmptyEvent = null;

        m_OnFourFeedersEmptyEvent = null;

        m_OnFourFeedersIsEmptyEvent = null;
        if (m_KaboomBoard == KaboomBoard.KaboomAdrioFxPlusFourFeeders)
        {
            m_KaboomAdrioFxPlusFourFeeders = KaboomAdrioFxPlusFourFeeders.Instance;
        }

        // Created before Start runs, because LoadBackupCoins, LoadBackupTickets and every
        // BackupCoins call use it.
        m_KaboomBackup = new KaboomBackup();
        // ForceReboot is created here and Game.run by GameIsRunning; QuitToWindows deletes both,
        // so their presence on disk marks a run that did not pass through Quit.
        File.Create("ForceReboot").Close();
        StartCoroutine("GameIsRunning");
    }

    void Start()
    {
        // Forwarders are attached before the board's Start, so any event raised from then on
        // reaches this class.
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.RegisterOnKeyboardEventCallback(KaboomOnKeyboardEvent);

            m_KaboomAdrioFxPlusFourFeeders.RegisterOnCoinEventCallback(KaboomOnCoinEvent);

            m_KaboomAdrioFxPlusFourFeeders.RegisterOnFeederErrorEventCallback(KaboomOnFeederErrorEvent);

            m_KaboomAdrioFxPlusFourFeeders.RegisterOnFeederEmptyEventCallback(KaboomOnFeederEmptyEvent);

            m_KaboomAdrioFxPlusFourFeeders.RegisterOnFourFeedersEmptyEventCallback(KaboomOnFourFeedersEmptyEvent);

            m_KaboomAdrioFxPlusFourFeeders.RegisterOnFourFeedersIsEmptyEventCallback(KaboomOnFourFeedersIsEmptyEvent);

            m_KaboomAdrioFxPlusFourFeeders.Start();
        }
        else
        {
            Debug.LogError("***** Kaboom Manager is not present");
        }
        // Tickets are loaded only after the board has started, because loading hands them to the
        // feeders through GiveTicketsToFeeder.
        LoadBackupCoins();
        LoadBackupTickets();
        StartCoroutine(GameIsRunning());
    }

    void Update()
    {
        // Escape calls Quit directly before killing the process, because a killed process never
        // reaches OnApplicationQuit and the marker files would remain.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            Quit();

            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        // Keys C, V, B and N add one coin to players one to four along the same path as a hardware
        // coin, including the subscriber event and the backup.
        if (Input.GetKeyDown(KeyCode.C))
        {
            KaboomOnCoinEvent(1, 0, 0, 0);
        }

        if (Input.GetKeyDown(KeyCode.V))
        {
            KaboomOnCoinEvent(0, 1, 0, 0);
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            KaboomOnCoinEvent(0, 0, 1, 0);
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            KaboomOnCoinEvent(0, 0, 0, 1);
        }

        // The board object's Update is driven from here once per frame.
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.Update();
        }
    }

    /// <summary>
    /// Removes exactly the handlers Start added, then lets the board clean up before the singleton
    /// base runs.
    /// </summary>
    public override void OnDestroy()
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.UnregisterOnKeyboardEventCallback(KaboomOnKeyboardEvent);

            m_KaboomAdrioFxPlusFourFeeders.UnregisterOnCoinEventCallback(KaboomOnCoinEvent);

            m_KaboomAdrioFxPlusFourFeeders.UnregisterOnFeederErrorEventCallback(KaboomOnFeederErrorEvent);

            m_KaboomAdrioFxPlusFourFeeders.UnregisterOnFeederEmptyEventCallback(KaboomOnFeederEmptyEvent);

            m_KaboomAdrioFxPlusFourFeeders.UnregisterOnFourFeedersEmptyEventCallback(KaboomOnFourFeedersEmptyEvent);

            m_KaboomAdrioFxPlusFourFeeders.UnregisterOnFourFeedersIsEmptyEventCallback(KaboomOnFourFeedersIsEmptyEvent);

            m_KaboomAdrioFxPlusFourFeeders.OnDestroy();
        }
        base.OnDestroy();
    }

    private void OnApplicationQuit()
    {
        Quit();
    }

    /// <summary>
    /// Reached from both the Escape key and OnApplicationQuit, so it can run twice in one shutdown;
    /// the existence checks in QuitToWindows mean the second pass deletes nothing.
    /// </summary>
    void Quit()
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.OnApplicationQuit();
        }

        QuitToWindows();
    }

    public void QuitToWindows()
    {
        if (File.Exists("ForceReboot"))
        {
            File.Delete("ForceReboot");
        }
        if (File.Exists("Game.run"))
        {
            File.Delete("Game.run");
        }
    }

    /// <summary>
    /// Re-creates Game.run every 60 seconds if it is missing, so the file reappears while the game
    /// runs even after it has been deleted externally.
    /// </summary>
    IEnumerator GameIsRunning()
    {
        while (true)
        {
            if (!File.Exists("Game.run"))
            {
                File.Create("Game.run").Close();
            }
            yield return new WaitForSeconds(60);
        }
    }

    /// <summary>
    /// False whenever no four-feeder board was bound; GetFirmwareRevision likewise returns 0 then.
    /// </summary>
    public bool IsKaboomConnected()
    {
        if (m_KaboomAdrioFxPlusFourFeeders == null)
        {
            return false;
        }
        else
        {
            return m_KaboomAdrioFxPlusFourFeeders.IsKaboomConnected();
        }
    }

    public int GetFirmwareRevision()
    {
        if (m_KaboomAdrioFxPlusFourFeeders == null)
        {
            return 0;
        }
        else
        {
            return m_KaboomAdrioFxPlusFourFeeders.GetFirmwareRevision();
        }
    }

    public void RegisterOnKeyboardEventCallback(OnKeyEvent ao_Event)
    {
        m_OnKeyEvent += ao_Event;
    }

    public void UnregisterOnKeyboardEventCallback(OnKeyEvent ao_Event)
    {
        m_OnKeyEvent -= ao_Event;
    }

    public void RegisterOnCoinEventCallback(OnCoinEvent ao_Event)
    {
        m_OnCoinEvent += ao_Event;
    }

    public void UnregisterOnCoinEventCallback(OnCoinEvent ao_Event)
    {
        m_OnCoinEvent -= ao_Event;
    }

    public void RegisterOnFeederErrorEventCallback(OnFeederErrorEvent ao_Event)
    {
        m_OnFeederErrorEvent += ao_Event;
    }

    public void UnregisterOnFeederErrorEventCallback(OnFeederErrorEvent ao_Event)
    {
        m_OnFeederErrorEvent -= ao_Event;
    }

    /// <summary>
    /// The single-feeder empty event is accepted only when no four-feeder board is bound; with that
    /// board the callback is dropped and a log message points to
    /// RegisterOnFourFeedersEmptyEventCallback.
    /// </summary>
    public void RegisterOnFeederEmptyEventCallback(OnFeederEmptyEvent ao_Event)
    {
        if (m_KaboomAdrioFxPlusFourFeeders == null)
        {
            m_OnFeederEmptyEvent += ao_Event;
        }
        else
        {
            Debug.Log("DO NOT USE THIS EVENT WITH A FOUR FEEDERS IO BOARD");
            Debug.Log("USE REGISTERONFOURFEEDERSEMPTYEVENTCALLBACK METHOD INSTEAD");
        }
    }

    public void UnregisterOnFeederEmptyEventCallback(OnFeederEmptyEvent ao_Event)
    {
        if (m_KaboomAdrioFxPlusFourFeeders == null)
        {
            m_OnFeederEmptyEvent -= ao_Event;
        }
    }

    public void RegisterOnFourFeedersEmptyEventCallback(OnFourFeedersEmptyEvent ao_Event)
    {
        m_OnFourFeedersEmptyEvent += ao_Event;
    }

    public void UnregisterOnFourFeedersEmptyEventCallback(OnFourFeedersEmptyEvent ao_Event)
    {
        m_OnFourFeedersEmptyEvent -= ao_Event;
    }

    public void RegisterOnFourFeedersIsEmptyEventCallback(OnFourFeedersIsEmptyEvent ao_Event)
    {
        m_OnFourFeedersIsEmptyEvent += ao_Event;
    }

    public void UnregisterOnFourFeedersIsEmptyEventCallback(OnFourFeedersIsEmptyEvent ao_Event)
    {
        m_OnFourFeedersIsEmptyEvent -= ao_Event;
    }

    /// <summary>
    /// Returns only players one and two; the four-argument overload below also includes three and
    /// four.
    /// </summary>
    public void GetCoinCount(ref ushort aUn16CoinCount1, ref ushort aUn16CoinCount2)
    {
        aUn16CoinCount1 = m_CointCount1;
        aUn16CoinCount2 = m_CointCount2;
    }

    /// <summary>
    /// An ID outside One to Four yields 0.
    /// </summary>
    public ushort GetCoinCount(ID i_PlayerID)
    {
        switch (i_PlayerID)
        {
            case ID.One: return m_CointCount1;
            case ID.Two: return m_CointCount2;
            case ID.Three: return m_CointCount3;
            case ID.Four: return m_CointCount4;
        }
        return 0;
    }
    /// <summary>
    /// First and Second read players one and two; Both returns their sum as an int, so 65535 +
    /// 65535 gives 131070 without wrapping.
    /// </summary>
    public int GetCoinCountInFeeder(KaboomFeeder i_Feeder)
    {
        switch (i_Feeder)
        {
            case KaboomFeeder.First: return m_CointCount1;
            case KaboomFeeder.Second: return m_CointCount2;
            case KaboomFeeder.Both: return m_CointCount1 + m_CointCount2;
        }
        return 0;
    }
    /// <summary>
    /// Indices are zero-based, 0 for player one through 3 for player four. Any other index changes
    /// nothing, yet the backup is still written and true is returned.
    /// </summary>
    public bool SetCoinCount(int i_ID, ushort aUn16CoinCount)
    {
        Debug.LogWarning("SetCoinCount to " + i_ID + " -> " + aUn16CoinCount);
        switch (i_ID)
        {
            case 0: m_CointCount1 = aUn16CoinCount; break;
            case 1: m_CointCount2 = aUn16CoinCount; break;
            case 2: m_CointCount3 = aUn16CoinCount; break;
            case 3: m_CointCount4 = aUn16CoinCount; break;
        }
        BackupCoins();
        return true;
    }

    /// <summary>
    /// Each player is handled separately. A count too small for its request is left unchanged and
    /// makes the result false, while the other player's subtraction still happens. For example,
    /// counts 5 and 1 with requests 2 and 2 become 3 and 1 and return false. The backup is written
    /// in every case.
    /// </summary>
    public bool DecrementCoinCount(ushort aUn16CoinCount1, ushort aUn16CoinCount2)
    {
        bool lb_Return = true;
        if (m_CointCount1 >= aUn16CoinCount1)
        {
            m_CointCount1 -= aUn16CoinCount1;
        }
        else
        {
            lb_Return = false;
        }

        if (m_CointCount2 >= aUn16CoinCount2)
        {
            m_CointCount2 -= aUn16CoinCount2;
        }
        else
        {
            lb_Return = false;
        }
        BackupCoins();
        return lb_Return;
    }

    /// <summary>
    /// Same rule for one player: it subtracts only if the count covers the request and otherwise
    /// leaves it and returns false. An unknown ID returns true with nothing changed.
    /// </summary>
    public bool DecrementCoinCount(ID i_ID, ushort aUn16CoinCount)
    {
        bool lb_Return = true;
        switch (i_ID)
        {
            case ID.One:
                if (m_CointCount1 >= aUn16CoinCount)
                {
                    m_CointCount1 -= aUn16CoinCount;
                }
                else
                {
                    lb_Return = false;
                }
                break;
            case ID.Two:
                if (m_CointCount2 >= aUn16CoinCount)
                {
                    m_CointCount2 -= aUn16CoinCount;
                }
                else
                {
                    lb_Return = false;
                }
                break;
            case ID.Three:
                if (m_CointCount3 >= aUn16CoinCount)
                {
                    m_CointCount3 -= aUn16CoinCount;
                }
                else
                {
                    lb_Return = false;
                }
                break;
            case ID.Four:
                if (m_CointCount4 >= aUn16CoinCount)
                {
                    m_CointCount4 -= aUn16CoinCount;
                }
                else
                {
                    lb_Return = false;
                }
                break;
        }
        BackupCoins();
        return lb_Return;
    }

    /// <summary>
    /// The sum is computed as an int and cast to ushort, so totals above 65535 wrap: 40000 + 30000
    /// returns 4464.
    /// </summary>
    public ushort GetTotalCoinCount()
    {

        return (ushort)(m_CointCount1 + m_CointCount2 + m_CointCount3 + m_CointCount4);
    }

    public void GetCoinCount(ref ushort aUn16CoinCount1, ref ushort aUn16CoinCount2, ref ushort aUn16CoinCount3, ref ushort aUn16CoinCount4)
    {
        aUn16CoinCount1 = m_CointCount1;
        aUn16CoinCount2 = m_CointCount2;
        aUn16CoinCount3 = m_CointCount3;
        aUn16CoinCount4 = m_CointCount4;
    }

    /// <summary>
    /// Treats players one and two as a single pool. It succeeds only if their sum covers the
    /// request, then drains player one first and takes the rest from player two. For example,
    /// counts 3 and 5 with a request of 4 become 0 and 4. On failure nothing changes and no backup
    /// is written.
    /// </summary>
    public bool DecrementTotalCoinCount(ushort aUn16CoinCount)
    {
        bool lb_Result = false;
        if ((m_CointCount1 + m_CointCount2) >= aUn16CoinCount)
        {
            lb_Result = true;
            DecrementTotalCoinCount(ref m_CointCount1, ref aUn16CoinCount);
            DecrementTotalCoinCount(ref m_CointCount2, ref aUn16CoinCount);
            BackupCoins();
        }
        return lb_Result;
    }
    /// <summary>
    /// Takes as much as it can from one count and leaves the unmet remainder in aUn16CoinCount for
    /// the next call. For example, count 3 with a request of 4 leaves the count at 0 and the
    /// request at 1.
    /// </summary>
    private void DecrementTotalCoinCount(ref ushort CointCount, ref ushort aUn16CoinCount)
    {
        if (CointCount >= aUn16CoinCount)
        {
            CointCount = (ushort)(CointCount - aUn16CoinCount);
            aUn16CoinCount = 0;
        }
        else
        {
            aUn16CoinCount = (ushort)(aUn16CoinCount - CointCount);
            CointCount = 0;
        }
    }

    /// <summary>
    /// Applies the same pool rule as DecrementTotalCoinCount over players one and two.
    /// </summary>
    public bool DecrementLeftTotalCoinCount(ushort aUn16CoinCount)
    {
        bool lb_Result = false;
        if ((m_CointCount1 + m_CointCount2) >= aUn16CoinCount)
        {
            lb_Result = true;
            DecrementTotalCoinCount(ref m_CointCount1, ref aUn16CoinCount);
            DecrementTotalCoinCount(ref m_CointCount2, ref aUn16CoinCount);
            BackupCoins();
        }
        return lb_Result;
    }

    /// <summary>
    /// Applies the same pool rule over players three and four, draining player three first.
    /// </summary>
    public bool DecrementTotalRightCoinCount(ushort aUn16CoinCount)
    {
        bool lb_Result = false;
        if ((m_CointCount3 + m_CointCount4) >= aUn16CoinCount)
        {
            lb_Result = true;
            DecrementTotalCoinCount(ref m_CointCount3, ref aUn16CoinCount);
            DecrementTotalCoinCount(ref m_CointCount4, ref aUn16CoinCount);
            BackupCoins();
        }
        return lb_Result;
    }
    /// <summary>
    /// Routes through KaboomOnCoinEvent, so subscribers are notified and the backup is written. The
    /// int is cast to ushort, so 65536 adds 0.
    /// </summary>
    public void AddCoinToPlayer(ID i_ID, int i_NbCoints)
    {
        switch (i_ID)
        {
            case ID.One: KaboomOnCoinEvent((ushort)i_NbCoints, 0, 0, 0); break;
            case ID.Two: KaboomOnCoinEvent(0, (ushort)i_NbCoints, 0, 0); break;
            case ID.Three: KaboomOnCoinEvent(0, 0, (ushort)i_NbCoints, 0); break;
            case ID.Four: KaboomOnCoinEvent(0, 0, 0, (ushort)i_NbCoints); break;
        }
    }
    /// <summary>
    /// Clears the shared dictionary, writes all four counts as strings under Coins1 to Coins4 and
    /// returns the Save result. It returns false when backups are off or the dictionary is null.
    /// </summary>
    public bool BackupCoins()
    {
        if (m_BackupCoins && m_KaboomBackup.mo_JSONData != null)
        {
            m_KaboomBackup.mo_JSONData.Clear();
            m_KaboomBackup.mo_JSONData.Add("Coins1", m_CointCount1.ToString());
            m_KaboomBackup.mo_JSONData.Add("Coins2", m_CointCount2.ToString());
            m_KaboomBackup.mo_JSONData.Add("Coins3", m_CointCount3.ToString());
            m_KaboomBackup.mo_JSONData.Add("Coins4", m_CointCount4.ToString());
            return m_KaboomBackup.Save(s_CoinsFile);
        }
        return false;
    }
    /// <summary>
    /// Missing keys give 0. The loaded values go through KaboomOnCoinEvent, so they are added to
    /// the current counts, reported to coin subscribers as a deposit and saved again.
    /// </summary>
    void LoadBackupCoins()
    {
        if (m_BackupCoins)
        {
            if (m_KaboomBackup.Load(s_CoinsFile))
            {
                if (m_KaboomBackup.mo_JSONData != null)
                {
                    object lo_Data;
                    ushort lun16Coins1 = 0;
                    ushort lun16Coins2 = 0;
                    ushort lun16Coins3 = 0;
                    ushort lun16Coins4 = 0;
                    if (m_KaboomBackup.mo_JSONData.TryGetValue("Coins1", out lo_Data))
                    {
                        lun16Coins1 = (ushort)lo_Data.ResultToUint();
                    }
                    if (m_KaboomBackup.mo_JSONData.TryGetValue("Coins2", out lo_Data))
                    {
                        lun16Coins2 = (ushort)lo_Data.ResultToUint();
                    }
                    if (m_KaboomBackup.mo_JSONData.TryGetValue("Coins3", out lo_Data))
                    {
                        lun16Coins3 = (ushort)lo_Data.ResultToUint();
                    }
                    if (m_KaboomBackup.mo_JSONData.TryGetValue("Coins4", out lo_Data))
                    {
                        lun16Coins4 = (ushort)lo_Data.ResultToUint();
                    }
                    KaboomOnCoinEvent(lun16Coins1, lun16Coins2, lun16Coins3, lun16Coins4);
                }
            }
        }
    }
    /// <summary>
    /// This and the pass-throughs below return false, or leave ref arguments untouched, when no
    /// board is bound.
    /// </summary>
    public bool IsTicketFeederBusy()
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.IsTicketFeederBusy();
        }
        return false;
    }
    public void IsTicketFeederBusy(ref bool bFeeder1, ref bool bFeeder2, ref bool bFeeder3, ref bool bFeeder4)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.IsTicketFeederBusy(ref bFeeder1, ref bFeeder2, ref bFeeder3, ref bFeeder4);
        }
    }

    public bool IsTicketFeederEmpty()
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.IsTicketFeederEmpty();
        }
        return false;
    }
    /// <summary>
    /// Returns whatever the board's AddFeederEmptyTask returns for that feeder index.
    /// </summary>
    public bool IsTicketFeederEmpty(int i_Feeder)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.AddFeederEmptyTask(i_Feeder);
        }
        return false;
    }
    public void IsTicketFeederError(ref bool bFeeder1, ref bool bFeeder2, ref bool bFeeder3, ref bool bFeeder4)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.IsTicketFeederError(ref bFeeder1, ref bFeeder2, ref bFeeder3, ref bFeeder4);
        }
    }
    public bool ResetTicketFeeder(bool ab_FullReset = true)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.ResetTicketFeeder(ab_FullReset);
        }
        return false;
    }
    public bool ResetTicketFeeder(int iFeeder, bool ab_FullReset = true)
    {
        Debug.LogWarning("Reset Ticket Feeder " + iFeeder);
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.ResetTicketFeeder(iFeeder, ab_FullReset);
        }
        return false;
    }
    public bool GiveTicketsToFeeder(ushort iFeederID, ushort iTicket = 0, bool b_finalize=false)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.GiveTickets(iFeederID, iTicket, b_finalize);
        }
        return false;
    }
    /// <summary>
    /// Outputs are zeroed first, so without a board the caller gets 0 for every feeder; feeders are
    /// indexed 0 to 3.
    /// </summary>
    public void GetTicketsOwed(ref ushort i_ticket1, ref ushort i_ticket2, ref ushort i_ticket3, ref ushort i_ticket4)
    {
        i_ticket1 = 0;
        i_ticket2 = 0;
        i_ticket3 = 0;
        i_ticket4 = 0;
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.GetTicketsOwed(0, ref i_ticket1);
            m_KaboomAdrioFxPlusFourFeeders.GetTicketsOwed(1, ref i_ticket2);
            m_KaboomAdrioFxPlusFourFeeders.GetTicketsOwed(2, ref i_ticket3);
            m_KaboomAdrioFxPlusFourFeeders.GetTicketsOwed(3, ref i_ticket4);
        }
    }

    public void GetTicketsOwed(ushort i_Feeder, ref ushort i_ticket)
    {
        i_ticket = 0;
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.GetTicketsOwed(i_Feeder, ref i_ticket);
        }
    }

    public bool IsGivingTickets(int i_FeederID)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.IsGivingTickets(i_FeederID);
        }
        return false;
    }
    /// <summary>
    /// Clears the shared dictionary and saves only Tickets1 and Tickets2 to the tickets file.
    /// </summary>
    private bool BackupTickets(ushort aUn16Tickets1, ushort aUn16Tickets2)
    {
        if (m_BackupTickets)
        {
            m_KaboomBackup.mo_JSONData.Clear();
            m_KaboomBackup.mo_JSONData.Add("Tickets1", aUn16Tickets1.ToString());
            m_KaboomBackup.mo_JSONData.Add("Tickets2", aUn16Tickets2.ToString());
            return m_KaboomBackup.Save(s_TicketsFile);
        }
        return false;
    }

    /// <summary>
    /// Reads Tickets1 to Tickets4, with missing keys giving 0, and hands each amount to feeders 0
    /// to 3 with the finalize flag set. Nothing is handed out when no board is bound.
    /// </summary>
    void LoadBackupTickets()
    {
        if (m_BackupTickets)
        {
            if (m_KaboomBackup.Load(s_TicketsFile))
            {
                object lo_Data;
                ushort lun16Tickets1 = 0;
                ushort lun16Tickets2 = 0;
                ushort lun16Tickets3 = 0;
                ushort lun16Tickets4 = 0;
                if (m_KaboomBackup.mo_JSONData.TryGetValue("Tickets1", out lo_Data))
                {
                    lun16Tickets1 = (ushort)lo_Data.ResultToUint();
                }
                if (m_KaboomBackup.mo_JSONData.TryGetValue("Tickets2", out lo_Data))
                {
                    lun16Tickets2 = (ushort)lo_Data.ResultToUint();
                }
                if (m_KaboomBackup.mo_JSONData.TryGetValue("Tickets3", out lo_Data))
                {
                    lun16Tickets3 = (ushort)lo_Data.ResultToUint();
                }
                if (m_KaboomBackup.mo_JSONData.TryGetValue("Tickets4", out lo_Data))
                {
                    lun16Tickets4 = (ushort)lo_Data.ResultToUint();
                }

                if (m_KaboomAdrioFxPlusFourFeeders != null)
                {
                    GiveTicketsToFeeder(0, lun16Tickets1, true);
                    GiveTicketsToFeeder(1, lun16Tickets2, true);
                    GiveTicketsToFeeder(2, lun16Tickets3, true);
                    GiveTicketsToFeeder(3, lun16Tickets4, true);
                }
            }
        }
    }

    public bool ClearPlayerLight(KaboomOutput.OutputPlayerLight i_Mask)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.ClearPlayerLight(i_Mask);
        }
        return false;
    }

    public bool SetPlayerLight(KaboomOutput.OutputPlayerLight i_Mask)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.SetPlayerLight(i_Mask);
        }
        return false;
    }

    /// <summary>
    /// Passes the duty cycle and duration through unchanged; 144 is used when the caller gives no
    /// duration.
    /// </summary>
    public bool StartMotorPwm(KaboomOutput.MotorPwmId MotorId, byte un8PwmDutyCycle, ushort iMsDuration = 144)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.StartMotorPwm(MotorId, un8PwmDutyCycle, iMsDuration);
        }
        return false;
    }

    public bool StopMotorPwm(KaboomOutput.MotorPwmId MotorId)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            return m_KaboomAdrioFxPlusFourFeeders.StopMotorPwm(MotorId);
        }
        return false;
    }
    /// <summary>
    /// Sets the board's SetFeederEvents property; the call does nothing without a board.
    /// </summary>
    public void SetFeederEvents(bool ab_bool)
    {
        if (m_KaboomAdrioFxPlusFourFeeders != null)
        {
            m_KaboomAdrioFxPlusFourFeeders.SetFeederEvents = ab_bool;
        }
    }
    //OnKeyEvent
    void KaboomOnKeyboardEvent(KaboomButton.Button aKey)
    {
        // Event fields are null when nobody is subscribed, which is why each forwarder checks
        // before invoking.
        if (m_OnKeyEvent != null)
        {
            m_OnKeyEvent(aKey);
        }
    }

    //OnCoinEvent
    void KaboomOnCoinEvent(ushort aUn16CoinCount1, ushort aUn16CoinCount2, ushort aUn16CoinCount3, ushort aUn16CoinCount4)
    {
        // Counts are updated before subscribers run, so a handler that calls GetCoinCount already
        // sees the new totals.
        m_CointCount1 += aUn16CoinCount1;
        m_CointCount2 += aUn16CoinCount2;
        m_CointCount3 += aUn16CoinCount3;
        m_CointCount4 += aUn16CoinCount4;
        if (m_OnCoinEvent != null)
        {
            m_OnCoinEvent(aUn16CoinCount1, aUn16CoinCount2, aUn16CoinCount3, aUn16CoinCount4);
        }
        BackupCoins();
    }

    void KaboomOnFeederErrorEvent()
    {
        if (m_OnFeederErrorEvent != null)
        {
            m_OnFeederErrorEvent();
        }
    }

    void KaboomOnFeederEmptyEvent()
    {
        if (m_OnFeederEmptyEvent != null)
        {
            m_OnFeederEmptyEvent();
        }
    }

    void KaboomOnFourFeedersEmptyEvent(bool b_Empty1, bool b_Empty2, bool b_Empty3, bool b_Empty4)
    {
        if (m_OnFourFeedersEmptyEvent != null)
        {
            m_OnFourFeedersEmptyEvent(b_Empty1, b_Empty2, b_Empty3, b_Empty4);
        }
    }

    void KaboomOnFourFeedersIsEmptyEvent(int iFeeder, bool bEmpty)
    {
        if (m_OnFourFeedersIsEmptyEvent != null)
        {
            m_OnFourFeedersIsEmptyEvent(iFeeder, bEmpty);
        }
    }
}
