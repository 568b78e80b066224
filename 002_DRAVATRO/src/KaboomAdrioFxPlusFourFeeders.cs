/*
 * Connects to the I/O board over a serial port through a native wrapper library, turns its
 * callbacks into game events, and drives the board's outputs and four ticket feeders. The
 * library's static callbacks queue key, player-button and coin changes into lists guarded by
 * _ListLock. Update drains those lists on the main thread, raises the registered events and
 * advances the jam timers, and then sets mb_UnityUpdateDone. WorkThread waits for that flag and
 * then runs one pass per frame: it sends queued light, coin-output and motor commands to the
 * board, moves each feeder's ticket dispensing forward, and answers queued per-feeder empty
 * queries. Ticket bookkeeping (to give, given, owed, counts inside the feeder) is shared by the
 * game thread and the worker, and _FeederLock guards it.
 */
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using KaboomAdrioFxPlusFourFeedersDllWrapper;

/// <summary>
/// Singleton bridge between the game and the board. Public calls only queue work or read flags;
/// WorkThread does the serial traffic in the background, paced by Update.
/// </summary>
public class KaboomAdrioFxPlusFourFeeders : Threading
{
    // Kaboom
    bool mb_Ready = false;
    /// <summary>
    /// Port number passed to the last InitLib attempt; after a successful scan it is the port in
    /// use, and it is logged.
    /// </summary>
    int mi_SerialPort;
    /// <summary>
    /// Bounds of the port scan in _Initialize, which stops once mi_SerialPort reaches
    /// SERIAL_PORT_MAX.
    /// </summary>
    const int SERIAL_PORT_MIN = 1;
    const int SERIAL_PORT_MAX = 19;

    const int NB_FEEDERS = 4;

    int mi_FirmwareRevision = 0;
    KaboomAdrioFxPlusFourFeedersDll.AdrioReadInputTy_unmarshal mo_AdrioInput;

    private static int iPreviousKeypad = 0;
    private static int iCurrentKeypad = 0;
    private static int iPreviousPlayerButtons = 0;
    private static int iCurrentPlayerButtons = 0;

    /// <summary>
    /// Upper limit for mi_ticketInsideFeeder; it caps the refill added after an empty feeder and
    /// the offset subtracted in GetTicketsOwed.
    /// </summary>
    const int MAX_TICKET_INSIDE_FEEDER = 2;
    class CoinCount
    {
        public ushort Coins1;
        public ushort Coins2;
        public ushort Coins3;
        public ushort Coins4;

        public CoinCount()
        {
        }
    };
    /// <summary>
    /// Cumulative per-door coin counts as last reported by the board, used by the static coin
    /// callback; mi_PreviousCoins holds the counts from the prior event so that only the increase
    /// is reported.
    /// </summary>
    static CoinCount mi_Coins = new CoinCount();
    static CoinCount mi_PreviousCoins = new CoinCount();
    static CoinCount mi_DiffCoins = new CoinCount();    // Coin difference between last event

    class CoinCountEvent
    {
        public ushort Coins1;
        public ushort Coins2;
        public ushort Coins3;
        public ushort Coins4;

        public CoinCountEvent(ushort c1, ushort c2, ushort c3, ushort c4)
        {
            Coins1 = c1;
            Coins2 = c2;
            Coins3 = c3;
            Coins4 = c4;
        }
    };

    class PwmCycleEvent
    {
        public byte iMotorId;
        public byte iPwmCycle;
        public ushort iMsDuration;

        public PwmCycleEvent(byte MotorId, byte PwmCycle, ushort MsDuration)
        {
            iMotorId = MotorId;
            iPwmCycle = PwmCycle;
            iMsDuration = MsDuration;
        }
    };

    class FeederIdEmptyEvent
    {
        public int iFeeder;
        public bool bEmpty;

        public FeederIdEmptyEvent(int f, bool e)
        {
            iFeeder = f;
            bEmpty = e;
        }
    };

    // Callbacks
    KaboomAdrioFxPlusFourFeedersDll.FuncAdrioKeyboardEvent AdrioKeyPressEventDelegate = new KaboomAdrioFxPlusFourFeedersDll.FuncAdrioKeyboardEvent(OnAdrioKeyboardEvent);
    /// <summary>
    /// Kept in instance fields so the delegates handed to InitLib stay referenced for as long as
    /// this object lives.
    /// </summary>
    KaboomAdrioFxPlusFourFeedersDll.FuncAdrioCoinEvent AdrioCoinEventDelegate = new KaboomAdrioFxPlusFourFeedersDll.FuncAdrioCoinEvent(OnAdrioCoinEvent);
    KaboomAdrioFxPlusFourFeedersDll.FuncAdrioPlayerButtonEvent AdrioPlayerButtonEventDelegate = new KaboomAdrioFxPlusFourFeedersDll.FuncAdrioPlayerButtonEvent(OnPlayerButtonEvent);

    // Tickets
    ushort[] mi_ticketToGive = new ushort[NB_FEEDERS];
    /// <summary>
    /// mi_ticketToGive grows with every GiveTickets amount, and mi_ticketGiven grows by each batch
    /// sent to a feeder times GetTicketValue; their difference is what still waits to be sent, in
    /// the same units GiveTickets receives.
    /// </summary>
    ushort[] mi_ticketGiven = new ushort[NB_FEEDERS];
    /// <summary>
    /// Result of the last GetTicketsOwed for each feeder: tickets the board has not yet fed plus
    /// batches not yet sent.
    /// </summary>
    ushort[] mi_ticketOwed = new ushort[NB_FEEDERS];

    /// <summary>
    /// Tickets fed during finished dispenses, summed per feeder and capped at
    /// MAX_TICKET_INSIDE_FEEDER.
    /// </summary>
    ushort[] mi_ticketInsideFeeder = new ushort[NB_FEEDERS];
    /// <summary>
    /// Feeder counter seen at the last progress check; if it changes, the jam timer starts again
    /// from zero.
    /// </summary>
    ushort[] mi_ticketPreviousCounter = new ushort[NB_FEEDERS];

    /// <summary>
    /// mp_TicketCounter is the latest counter read from the board, mp_TicketStartPointer the counts
    /// read when a batch starts, and mp_TicketEndPointer the target count per feeder sent with
    /// SetTicketFeederCountToFeedAdrio5.
    /// </summary>
    KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy mp_TicketCounter;
    KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy mp_TicketStartPointer;
    KaboomAdrioFxPlusFourFeedersDll.AdrioTicketToFeedTy[] mp_TicketEndPointer = new KaboomAdrioFxPlusFourFeedersDll.AdrioTicketToFeedTy[NB_FEEDERS];

    /// <summary>
    /// When true, the next GetTicketsOwed for that feeder recomputes its owed value; GiveTickets
    /// and every reset set it again.
    /// </summary>
    bool[] mb_CalculateTicketOwed = { true, true, true, true };
    bool[] mb_FinalTickets = new bool[NB_FEEDERS];
    bool[] mb_IsGivingTicket = new bool[NB_FEEDERS];
    bool[] mb_FeederEmpty = new bool[NB_FEEDERS];
    bool[] mb_FeederError = new bool[NB_FEEDERS];
    bool[] mb_FeederWasEmpty = new bool[NB_FEEDERS];
    /// <summary>
    /// Seconds spent on the current dispense, added up in Update from Time.deltaTime and set back
    /// to zero by the worker each time the feeder counter moves.
    /// </summary>
    float[] mf_FeederJamTimer = new float[NB_FEEDERS];

    // KaboomEvents
    bool mb_OnFeederEvents = true;

    #region Events
    private event OnKeyEvent m_OnKeyEvent;
    private event OnCoinEvent m_OnCoinEvent;
    private event OnFeederErrorEvent m_OnFeederErrorEvent;
    private event OnFeederEmptyEvent m_OnFeederEmptyEvent;
    private event OnFourFeedersEmptyEvent m_OnFourFeedersEmptyEvent;
    private event OnFourFeedersIsEmptyEvent m_OnFourFeedersIsEmptyEvent;
    
    /// <summary>
    /// Pending flags set by the worker or by reset failures and consumed by Update, which raises at
    /// most one of them per frame.
    /// </summary>
    bool mb_OnFeederEmptyEvent = false;
    bool mb_OnFeederErrorEvent = false;
    #endregion
    
    /// <summary>
    /// Handshake flag: Update sets it at the end of each frame and WorkThread clears it before one
    /// pass, so the worker runs at most one pass per frame.
    /// </summary>
    volatile bool mb_EndThread = false;
    volatile bool mb_UnityUpdateDone = false;
    /// <summary>
    /// Guards every event and command queue between the native callbacks, the worker and the main
    /// thread.
    /// </summary>
    readonly object _ListLock = new object();
    /// <summary>
    /// Guards the ticket totals changed by GiveTickets on the caller's thread and by the worker.
    /// </summary>
    readonly object _FeederLock = new object();
    /// <summary>
    /// Guards mb_UnityUpdateDone, so that testing and clearing it is one step for the worker.
    /// </summary>
    readonly object _UpdateLock = new object();


    List<KaboomButton.Button> m_ButtonEvents = new List<KaboomButton.Button>();
    List<CoinCountEvent> m_CoinEvents = new List<CoinCountEvent>();
    List<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy> mo_SetCoinOutput = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy>();
    List<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy> mo_ClearCoinOutput = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy>();

    /// <summary>
    /// Feeder indexes queued by AddFeederEmptyTask; the worker checks them at the end of its pass,
    /// and the answers go into m_FeederIdEmptyEvents for Update to raise.
    /// </summary>
    List<int> m_FeederIdEmptyTask = new List<int>();
    List<FeederIdEmptyEvent> m_FeederIdEmptyEvents = new List<FeederIdEmptyEvent>();
    List<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy> mo_SetPlayerButtonLight = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy>();
    List<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy> mo_ClearPlayerButtonLight = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy>();
    List<PwmCycleEvent> mo_PwmCycleEvents = new List<PwmCycleEvent>();

    // Singleton
    private KaboomAdrioFxPlusFourFeeders()
    {
    }
    static KaboomAdrioFxPlusFourFeeders ms_Instance = null;
    public static KaboomAdrioFxPlusFourFeeders Instance
    {
        get
        {
            // Created on first access; every static callback reaches the queues through this
            // property.
            if (ms_Instance == null)
            {
                ms_Instance = new KaboomAdrioFxPlusFourFeeders();
            }

            return ms_Instance;
        }
        set { }
    }
    ~KaboomAdrioFxPlusFourFeeders()
    {
        if (this == Instance)
        {
            Instance = null;
        }
    }

    public bool SetFeederEvents
    {
        set
        {
            mb_OnFeederEvents = value;
        }
    }

    public override void Start()
    {
        // Clears the shutdown and ready flags first, so the coin and feeder resets below change
        // only local state and send nothing to the board.
        mb_EndThread = false;
        mb_Ready = false;
        ResetCoins();

        // Reset all tickets
        ResetTicketFeeder(true);
        for (int i = 0; i > NB_FEEDERS; i++)
        {
            ResetTickets(i);
        }

        mb_OnFeederEvents = true;
        mb_OnFeederEmptyEvent = false;
        mb_OnFeederErrorEvent = false;

        // The board is opened only after the local state is zeroed; base.Start runs afterwards.
        _Initialize();

        base.Start();
    }

    private void _Initialize()
    {
        KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR;
        if (!mb_Ready)
        {
            mi_FirmwareRevision = 0;
            mi_SerialPort = SERIAL_PORT_MIN;
            // Each attempt pre-increments mi_SerialPort, so the ports tried run from
            // SERIAL_PORT_MIN + 1 up to SERIAL_PORT_MAX. The loop ends as soon as the last call of
            // a pass returned NO_ERROR, so a board whose control version is below 9, or whose
            // feeder counts are not zero after reset, ends the scan with mb_Ready false.
            do
            {
                // The callbacks for keys, coins and player buttons are registered here; the two
                // null slots register no handler.
                vError = KaboomAdrioFxPlusFourFeedersDll.InitLib(++mi_SerialPort, AdrioKeyPressEventDelegate, AdrioCoinEventDelegate, null, AdrioPlayerButtonEventDelegate, null);

                if (vError == KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
                {
                    // Adrio 5 requires a minimum 0.09
                    KaboomAdrioFxPlusFourFeedersDll.AdrioTargetVersionTy lp_TargetVersionTy = KaboomAdrioFxPlusFourFeedersDll.AdrioTargetVersionTy_marshal.get_AdrioTargetVersionTy();

                    vError = KaboomAdrioFxPlusFourFeedersDll.GetTargetVersion(ref lp_TargetVersionTy);
                    // Only a readable version with un16CtrlVersion of at least 9 is accepted; any
                    // other port is closed again.
                    if ((vError == KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR) && ((lp_TargetVersionTy.un16CtrlVersion >= 9)))
                    {
                        // Set before ResetCoins and ResetTicketFeeder, because both send their
                        // reset to the board only when mb_Ready is true.
                        mb_Ready = true;

                        mi_FirmwareRevision = lp_TargetVersionTy.un16CtrlRevision;

                        // Reset coin counters
                        if (ResetCoins())
                        {
                            // Reset ticket feeder
                            ResetTicketFeeder();

                            mp_TicketStartPointer.un16Cnt1 = 0xFFFF;
                            mp_TicketStartPointer.un16Cnt2 = 0xFFFF;
                            mp_TicketStartPointer.un16Cnt3 = 0xFFFF;
                            mp_TicketStartPointer.un16Cnt4 = 0xFFFF;
                            mp_TicketStartPointer = KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy_marshal.getAdrioFeededTicketTy();

                            // After the full feeder reset all four counters must read zero; any
                            // other count, or a failed read, closes the library and leaves the
                            // board not ready.
                            vError = KaboomAdrioFxPlusFourFeedersDll.GetTicketFeederCountAdrio5(ref mp_TicketStartPointer);

                            // All tickets should be delivered.
                            if ((vError != KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
                            || (mp_TicketStartPointer.un16Cnt1 != 0)
                            || (mp_TicketStartPointer.un16Cnt2 != 0)
                            || (mp_TicketStartPointer.un16Cnt3 != 0)
                            || (mp_TicketStartPointer.un16Cnt4 != 0))
                            {
                                mb_Ready = false;
                                KaboomAdrioFxPlusFourFeedersDll.CloseLib();
                            }
                        }
                        else
                        {
                            mb_Ready = false;
                            KaboomAdrioFxPlusFourFeedersDll.CloseLib();
                        }
                    }
                    else
                    {
                        KaboomAdrioFxPlusFourFeedersDll.CloseLib();
                    }
                }
            } while ((mi_SerialPort != SERIAL_PORT_MAX) && (vError != KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR));
        }

        if (mb_Ready)
        {
            Debug.Log("****Kaboom Connected To Serial : " + mi_SerialPort);
            Debug.Log("****Kaboom Firmware Revision : " + mi_FirmwareRevision);
        }
        else
        {
            Debug.Log("****Kaboom Not Connected");
        }
    }

    public void OnDestroy()
    {
        CloseLib();
    }

    public void OnApplicationQuit()
    {
        CloseLib();
    }

    private void CloseLib()
    {
        if (mb_Ready)
        {
            // Tells the worker loop to stop, then pauses 100 ms before sending the last commands
            // to the board directly instead of through the queues.
            mb_EndThread = true;
            System.Threading.Thread.Sleep(100);

            // Clear all lights
            KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy_marshal lo_LightDescriptor = new KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy_marshal();

            lo_LightDescriptor.Player1Light = true;
            lo_LightDescriptor.Player2Light = true;
            lo_LightDescriptor.Player3Light = true;
            lo_LightDescriptor.Player4Light = true;

            KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy lp_LightDescriptor = lo_LightDescriptor.get_AdrioPlayerButtonLightTy();
            // Switches all four player lights off with one call by setting every field of the
            // descriptor.
            KaboomAdrioFxPlusFourFeedersDll.ClrPlayerButtonLight(lp_LightDescriptor);

            // Reset ticket feeder
            ResetTicketFeeder();

            // The mb_Ready guard makes this a no-op the second time, so OnDestroy and
            // OnApplicationQuit can both call it.
            KaboomAdrioFxPlusFourFeedersDll.CloseLib();
            mb_Ready = false;
        }
    }

    public void Update()
    {
        IList<KaboomButton.Button> aButton;
        IList<CoinCountEvent> aCoinCount;
        IList<FeederIdEmptyEvent> aFeederIdEmptyEvents;

        lock (_ListLock)
        {
            // Copies and clears the queues under the lock, then raises events on the copies
            // outside it, so handlers may call back into this class without deadlocking on
            // _ListLock.
            aButton = new List<KaboomButton.Button>(m_ButtonEvents).AsReadOnly();
            aCoinCount = new List<CoinCountEvent>(m_CoinEvents).AsReadOnly();
            aFeederIdEmptyEvents = new List<FeederIdEmptyEvent>(m_FeederIdEmptyEvents).AsReadOnly();
            m_ButtonEvents.Clear();
            m_CoinEvents.Clear();
            m_FeederIdEmptyEvents.Clear();
        }

        // Key and player-button changes share one queue and are raised in the order the callbacks
        // queued them.
        if (m_OnKeyEvent != null)
        {
            for (int i = 0; i < aButton.Count; i++)
            {
                m_OnKeyEvent?.Invoke(aButton[i]);
            }
        }

        if (m_OnCoinEvent != null)
        {
            for (int i = 0; i < aCoinCount.Count; i++)
            {
                m_OnCoinEvent?.Invoke(aCoinCount[i].Coins1,
                                            aCoinCount[i].Coins2,
                                            aCoinCount[i].Coins3,
                                            aCoinCount[i].Coins4);
            }
        }

        if (m_OnFourFeedersIsEmptyEvent != null)
        {
            for (int i = 0; i < aFeederIdEmptyEvents.Count; i++)
            {
                m_OnFourFeedersIsEmptyEvent?.Invoke(aFeederIdEmptyEvents[i].iFeeder, aFeederIdEmptyEvents[i].bEmpty);
            }
        }

        // Check jam
        for (int i = 0; i < NB_FEEDERS; i++)
        {
            if (mb_IsGivingTicket[i])
            {
                // The timer grows only while a dispense is active; IsSendingTicketsToFeederDone
                // compares it with 6 seconds.
                mf_FeederJamTimer[i] += Time.deltaTime;
            }
        }

        // Empty takes priority over error: if both are pending in one frame, the error is raised
        // on a later frame. Both wait while SetFeederEvents is false.
        if (mb_OnFeederEmptyEvent && mb_OnFeederEvents)
        {
            mb_OnFeederEmptyEvent = false;
            if (m_OnFourFeedersEmptyEvent != null)
            {
                m_OnFourFeedersEmptyEvent?.Invoke(mb_FeederEmpty[0], mb_FeederEmpty[1], mb_FeederEmpty[2], mb_FeederEmpty[3]);
            }
            Debug.Log("*****Feeder Empty Event Called");
        }
        else if (mb_OnFeederErrorEvent && mb_OnFeederEvents)
        {
            mb_OnFeederErrorEvent = false;
            if (m_OnFeederErrorEvent != null)
            {
                m_OnFeederErrorEvent?.Invoke();
            }
            Debug.Log("*****Feeder Error Event Called");
        }
        else if (OperatorMenu.Instance.IsRedemptionMode() && !OperatorMenu.Instance.IsElectronicTicket())
        {
            // With feeder events turned off, in redemption mode without electronic tickets,
            // pending flags are dropped instead of held; in other modes they stay pending until
            // events are turned on again.
            if (mb_OnFeederEmptyEvent || mb_OnFeederErrorEvent)
            {
                if (!mb_OnFeederEvents)
                {
                    mb_OnFeederEmptyEvent = false;
                    mb_OnFeederErrorEvent = false;
                }
            }
        }

        lock (_UpdateLock)
        {
            // Must be the last step of Update; it lets WorkThread run its next pass.
            mb_UnityUpdateDone = true;
        }
    }


    protected override void WorkThread()
    {
        // One iteration per frame: wait for the Update handshake, send queued outputs, step the
        // feeders, then answer empty queries.
        while (!mb_EndThread)
        {
            bool bReadyToRun = false;

            // Need to wait for unity's end of loop, or for CloseLib's stop, after which no frame comes
            while (!bReadyToRun && !mb_EndThread)
            {
                lock (_UpdateLock)
                {
                    // Polls every millisecond until Update has finished a frame; clearing the flag
                    // here means each frame permits exactly one pass.
                    if (mb_UnityUpdateDone)
                    {
                        mb_UnityUpdateDone = false;
                        bReadyToRun = true;
                    }
                }

                if (!bReadyToRun)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }

            // Outputs and feeders are touched only when the board is connected, but the queued
            // empty queries below are still drained every pass.
            if (mb_Ready)
            {
                IList<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy> anCoinOut_Set;
                IList<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy> anCoinOut_Clear;
                IList<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy> anPlayerButton_Set;
                IList<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy> anPlayerButton_Clear;
                IList<PwmCycleEvent> anPwmCycleEvents;

                lock (_ListLock)
                {
                    anCoinOut_Set = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy>(mo_SetCoinOutput).AsReadOnly();
                    anCoinOut_Clear = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy>(mo_ClearCoinOutput).AsReadOnly();
                    anPlayerButton_Set = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy>(mo_SetPlayerButtonLight).AsReadOnly();
                    anPlayerButton_Clear = new List<KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy>(mo_ClearPlayerButtonLight).AsReadOnly();
                    anPwmCycleEvents = new List<PwmCycleEvent>(mo_PwmCycleEvents).AsReadOnly();
                    mo_SetCoinOutput.Clear();
                    mo_ClearCoinOutput.Clear();
                    mo_SetPlayerButtonLight.Clear();
                    mo_ClearPlayerButtonLight.Clear();
                    mo_PwmCycleEvents.Clear();
                }

                // Coin outputs are set before they are cleared, so a mask both set and cleared in
                // one frame ends up cleared.
                for (int i = 0; i < anCoinOut_Set.Count; i++)
                {
                    KaboomAdrioFxPlusFourFeedersDll.SetCoinOutput(anCoinOut_Set[i]);
                }

                for (int i = 0; i < anCoinOut_Clear.Count; i++)
                {
                    KaboomAdrioFxPlusFourFeedersDll.ClrCoinOutput(anCoinOut_Clear[i]);
                }

                // Player lights are cleared before they are set, the opposite order from coin
                // outputs, so a light both cleared and set in one frame ends up lit.
                for (int i = 0; i < anPlayerButton_Clear.Count; i++)
                {
                    KaboomAdrioFxPlusFourFeedersDll.ClrPlayerButtonLight(anPlayerButton_Clear[i]);
                }

                for (int i = 0; i < anPlayerButton_Set.Count; i++)
                {
                    KaboomAdrioFxPlusFourFeedersDll.SetPlayerButtonLight(anPlayerButton_Set[i]);
                }

                for (int i = 0; i < anPwmCycleEvents.Count; i++)
                {
                    // A zero duty cycle or a zero duration means stop; StopMotorPwm queues exactly
                    // this 0/0 pair.
                    if ((anPwmCycleEvents[i].iPwmCycle != 0) && (anPwmCycleEvents[i].iMsDuration != 0))
                    {
                        KaboomAdrioFxPlusFourFeedersDll.SetMotorPwmDutyCycle(anPwmCycleEvents[i].iMotorId, anPwmCycleEvents[i].iPwmCycle, anPwmCycleEvents[i].iMsDuration);
                    }
                    else
                    {
                        KaboomAdrioFxPlusFourFeedersDll.StopMotorPwm(anPwmCycleEvents[i].iMotorId);
                    }
                }

                // Ticket feeder (Update state)
                for (int i = 0; i < NB_FEEDERS; i++)
                {
                    // Check if tickets are pending
                    if (!mb_IsGivingTicket[i] && !mb_FeederEmpty[i] && !mb_FeederError[i])
                    {
                        // Add Max 2 tickets depending of mi_ticketInsideFeeder
                        if (mb_FeederWasEmpty[i])
                        {
                            // Refill after an empty feeder: queue enough units to make up the
                            // tickets not counted inside it. With mi_ticketInsideFeeder at 1 and a
                            // ticket value of 2, (2 - 1) * 2 = 2 units are added to
                            // mi_ticketToGive.
                            mb_FeederWasEmpty[i] = false;
                            ushort iTicket = GetTicketValue();
                            lock (_FeederLock)
                            {
                                mi_ticketToGive[i] += (ushort)((MAX_TICKET_INSIDE_FEEDER - mi_ticketInsideFeeder[i]) * iTicket);
                            }
                        }

                        // A new batch starts only when units remain unsent and no dispense is
                        // active, empty or in error on this feeder.
                        if (mi_ticketToGive[i] > mi_ticketGiven[i])
                        {
                            SendTicketsToFeeder(i);
                        }
                    }
                    // Runs for every feeder on every pass, so an active dispense is checked for
                    // completion or a jam even when the feeder is empty or in error.
                    IsSendingTicketsToFeederDone(i);
                }
            }

            lock (_ListLock)
            {
                for (int i = 0; i < m_FeederIdEmptyTask.Count; i++)
                {
                    // The helper returns true when the board count was read, not when the feeder
                    // is empty; an event is queued with the feeder's current empty flag whenever
                    // the read succeeds. When the board is not ready nothing is queued, and the
                    // task list is still cleared.
                    if (IsTicketFeederEmpty(ref mp_TicketCounter, m_FeederIdEmptyTask[i]))
                    {
                        m_FeederIdEmptyEvents.Add(new FeederIdEmptyEvent(m_FeederIdEmptyTask[i], mb_FeederEmpty[m_FeederIdEmptyTask[i]]));
                    }
                }
                m_FeederIdEmptyTask.Clear();
            }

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

    public void RegisterOnFeederEmptyEventCallback(OnFeederEmptyEvent ao_Event)
    {
        m_OnFeederEmptyEvent += ao_Event;
    }

    public void UnregisterOnFeederEmptyEventCallback(OnFeederEmptyEvent ao_Event)
    {
        m_OnFeederEmptyEvent -= ao_Event;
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
    /// Zeroes the local coin history so the first coin event after a reset reports the whole count
    /// as new; returns true only when the board is ready and accepted the reset of all eight door
    /// inputs.
    /// </summary>
    private bool ResetCoins()
    {
        mi_Coins.Coins1 = mi_PreviousCoins.Coins1 = 0;
        mi_Coins.Coins2 = mi_PreviousCoins.Coins2 = 0;
        mi_Coins.Coins3 = mi_PreviousCoins.Coins3 = 0;
        mi_Coins.Coins4 = mi_PreviousCoins.Coins4 = 0;

        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.AdrioRstCoinCounterTy_marshal lo_RstCoinCounterTy = new KaboomAdrioFxPlusFourFeedersDll.AdrioRstCoinCounterTy_marshal();

            lo_RstCoinCounterTy.Door1In1 = true;
            lo_RstCoinCounterTy.Door1In2 = true;
            lo_RstCoinCounterTy.Door2In1 = true;
            lo_RstCoinCounterTy.Door2In2 = true;
            lo_RstCoinCounterTy.Door3In1 = true;
            lo_RstCoinCounterTy.Door3In2 = true;
            lo_RstCoinCounterTy.Door4In1 = true;
            lo_RstCoinCounterTy.Door4In2 = true;

            KaboomAdrioFxPlusFourFeedersDll.AdrioRstCoinCounterTy lp_RstCoinCounterTy = lo_RstCoinCounterTy.get_AdrioRstCoinCounterTy();
            KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.ResetCoinCountAdrio5(lp_RstCoinCounterTy);

            if (vError == KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds units for a feeder without sending anything; the worker picks them up on its next pass.
    /// It returns false when the board is not connected, in which case nothing is added, or when
    /// the feeder is empty or in error, in which case the units are still added and wait.
    /// </summary>
    public bool GiveTickets(int iFeederID, ushort iTicket, bool b_finalize)
    {
        if (!mb_Ready)
        {
            return false;
        }

        lock (_FeederLock)
        {
            mb_CalculateTicketOwed[iFeederID] = true;
            mi_ticketToGive[iFeederID] += iTicket;

            if (b_finalize)
            {
                mb_FinalTickets[iFeederID] = true;
            }
        }

        // Read outside the lock, so a worker pass that sets these flags at the same moment may not
        // be seen yet.
        if (mb_FeederEmpty[iFeederID] || mb_FeederError[iFeederID])
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Computes the tickets still owed on a feeder once per GiveTickets or reset; while a dispense
    /// is active, or after it has already run, i_ticket is left unchanged.
    /// </summary>
    public void GetTicketsOwed(ushort i_Feeder, ref ushort i_ticket)
    {
        // Skipping while a dispense is active avoids reading a board counter that is still moving.
        if (!mb_CalculateTicketOwed[i_Feeder] || mb_IsGivingTicket[i_Feeder])
        {
            Debug.LogError("******************** GetTicketsOwed SKIPPED.");
            return;
        }
        else
        {
            Debug.LogError("******************** GetTicketsOwed");
        }

        mb_CalculateTicketOwed[i_Feeder] = false;

        // Gathers the four target counts into one struct so the per-feeder branches below can
        // compare them with the same struct type as mp_TicketCounter.
        KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy pEndPointer = new KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy();
        pEndPointer.un16Cnt1 = mp_TicketEndPointer[0].un16Cnt;
        pEndPointer.un16Cnt2 = mp_TicketEndPointer[1].un16Cnt;
        pEndPointer.un16Cnt3 = mp_TicketEndPointer[2].un16Cnt;
        pEndPointer.un16Cnt4 = mp_TicketEndPointer[3].un16Cnt;

        // Owed from the board is target minus last counter read, counted only when the target is
        // not below the counter. For example, target 20 and counter 17 give 3.
        mi_ticketOwed[i_Feeder] = 0;
        if (i_Feeder == 0)
        {
            Debug.LogError("***** ticketPointer1: " + pEndPointer.un16Cnt1 + ":" + mp_TicketCounter.un16Cnt1);
            if (pEndPointer.un16Cnt1 > 65000)    // replace uint16 after roll-over
            {
                pEndPointer.un16Cnt1 += 65535;
            }
            if (pEndPointer.un16Cnt1 >= mp_TicketCounter.un16Cnt1)
            {
                mi_ticketOwed[i_Feeder] = (ushort)(pEndPointer.un16Cnt1 - mp_TicketCounter.un16Cnt1);
            }
        }
        else if (i_Feeder == 1)
        {
            if (pEndPointer.un16Cnt2 > 65000)    // replace uint16 after roll-over
            {
                pEndPointer.un16Cnt2 += 65535;
            }
            if (pEndPointer.un16Cnt2 >= mp_TicketCounter.un16Cnt2)
            {
                mi_ticketOwed[i_Feeder] = (ushort)(pEndPointer.un16Cnt2 - mp_TicketCounter.un16Cnt2);
            }
        }
        else if (i_Feeder == 2)
        {
            if (pEndPointer.un16Cnt3 > 65000)    // replace uint16 after roll-over
            {
                pEndPointer.un16Cnt3 += 65535;
            }
            if (pEndPointer.un16Cnt3 >= mp_TicketCounter.un16Cnt3)
            {
                mi_ticketOwed[i_Feeder] = (ushort)(pEndPointer.un16Cnt3 - mp_TicketCounter.un16Cnt3);
            }
        }
        else
        {
            if (pEndPointer.un16Cnt4 > 65000)    // replace uint16 after roll-over
            {
                pEndPointer.un16Cnt4 += 65535;
            }
            if (pEndPointer.un16Cnt4 >= mp_TicketCounter.un16Cnt4)
            {
                mi_ticketOwed[i_Feeder] = (ushort)(pEndPointer.un16Cnt4 - mp_TicketCounter.un16Cnt4);
            }
        }

        // Offset for tickets that were deliveed inside feeder
        if (mi_ticketInsideFeeder[i_Feeder] == MAX_TICKET_INSIDE_FEEDER)
        {
            // When two tickets are counted inside the feeder they are taken off the owed value,
            // which floors at 0: 3 owed becomes 1, and 1 owed becomes 0.
            if (mi_ticketOwed[i_Feeder] >= mi_ticketInsideFeeder[i_Feeder])
            {
                mi_ticketOwed[i_Feeder] -= mi_ticketInsideFeeder[i_Feeder];
            }
            else
            {
                mi_ticketOwed[i_Feeder] = 0;
            }
        }

        Debug.LogError("***** m_ticketGiven: " + mi_ticketToGive[i_Feeder] + ":" + mi_ticketGiven[i_Feeder]);

        // Adds the unsent units converted to tickets by integer division. With mi_ticketToGive 10,
        // mi_ticketGiven 6 and value 2 this is 4 / 2 = 2, so an owed value of 1 becomes 3. A forced
        // ticket that left mi_ticketGiven above mi_ticketToGive adds nothing.
        i_ticket = (ushort)((mi_ticketToGive[i_Feeder] > mi_ticketGiven[i_Feeder]) ? (mi_ticketToGive[i_Feeder] - mi_ticketGiven[i_Feeder]) : 0);
        i_ticket = (ushort)(i_ticket / GetTicketValue());
        mi_ticketOwed[i_Feeder] += i_ticket;
        i_ticket = mi_ticketOwed[i_Feeder];

        Debug.LogError("***** ticketOwed: " + i_ticket);
    }

    /// <summary>
    /// Same total as GetTicketsOwed but without the once-only guard and the inside-feeder offset.
    /// The unsent part floors at 0; the board part is cast to ushort, so it is taken modulo 65536:
    /// a target of 2 with a counter of 65535 counts as 3.
    /// </summary>
    public void GetCurrentTicketsOwed(ushort i_Feeder, ref ushort i_ticket)
    {
        i_ticket = (ushort)((mi_ticketToGive[i_Feeder] > mi_ticketGiven[i_Feeder]) ? (mi_ticketToGive[i_Feeder] - mi_ticketGiven[i_Feeder]) : 0);
        i_ticket = (ushort)(i_ticket / GetTicketValue());

        if (i_Feeder == 0)
        {
            i_ticket = (ushort)(i_ticket + (ushort)(mp_TicketEndPointer[i_Feeder].un16Cnt - mp_TicketCounter.un16Cnt1));
        }
        else if (i_Feeder == 1)
        {
            i_ticket = (ushort)(i_ticket + (ushort)(mp_TicketEndPointer[i_Feeder].un16Cnt - mp_TicketCounter.un16Cnt2));
        }
        else if (i_Feeder == 2)
        {
            i_ticket = (ushort)(i_ticket + (ushort)(mp_TicketEndPointer[i_Feeder].un16Cnt - mp_TicketCounter.un16Cnt3));
        }
        else
        {
            i_ticket = (ushort)(i_ticket + (ushort)(mp_TicketEndPointer[i_Feeder].un16Cnt - mp_TicketCounter.un16Cnt4));
        }
    }

    public bool IsGivingTickets(int i_FeederID)
    {
        return mb_IsGivingTicket[i_FeederID];
    }

    /// <summary>
    /// Zeroes every ticket total and count for one feeder under _FeederLock; with the target and
    /// counter both 0, the owed calculations give 0 until the next batch.
    /// </summary>
    private void ResetTickets(int iFeeder)
    {
        lock (_FeederLock)
        {
            mi_ticketToGive[iFeeder] = 0;
            mi_ticketGiven[iFeeder] = 0;
            mi_ticketOwed[iFeeder] = 0;
            mi_ticketInsideFeeder[iFeeder] = 0;

            mb_FinalTickets[iFeeder] = false;
            mb_CalculateTicketOwed[iFeeder] = true;

            mp_TicketEndPointer[iFeeder].un16Cnt = 0;

            if (iFeeder == 0)
            {
                mp_TicketCounter.un16Cnt1 = 0;
                mp_TicketStartPointer.un16Cnt1 = 0;       // starting point
            }
            else if (iFeeder == 1)
            {
                mp_TicketCounter.un16Cnt2 = 0;
                mp_TicketStartPointer.un16Cnt2 = 0;       // starting point
            }
            else if (iFeeder == 2)
            {
                mp_TicketCounter.un16Cnt3 = 0;
                mp_TicketStartPointer.un16Cnt3 = 0;       // starting point
            }
            else
            {
                mp_TicketCounter.un16Cnt4 = 0;
                mp_TicketStartPointer.un16Cnt4 = 0;       // starting point
            }
        }
    }

    /// <summary>
    /// Starts one batch on a feeder: reads the board counters, works out how many whole tickets to
    /// feed, and sends the new target count. Any read or send failure marks the feeder in error.
    /// </summary>
    private void SendTicketsToFeeder(int iFeeder)
    {
        if (!mb_IsGivingTicket[iFeeder])
        {
            mb_FinalTickets[iFeeder] = false;
            mf_FeederJamTimer[iFeeder] = 0;
            // A fresh snapshot of all four counters becomes the start point, so the target and the
            // later inside-feeder count are measured from where the board really is now.
            mp_TicketStartPointer = KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy_marshal.getAdrioFeededTicketTy();

            KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.GetTicketFeederCountAdrio5(ref mp_TicketStartPointer);

            if (vError == KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
            {
                // Make sure we have something to send.
                ushort ticketToGive = (ushort)(mi_ticketToGive[iFeeder] - mi_ticketGiven[iFeeder]);
                // The fractional ticket count is kept so that a remainder smaller than one ticket
                // can be detected after the integer division below.
                float ticketToGive_decimals = (float)ticketToGive / (float)GetTicketValue();

                // Integer division by the ticket value of 1 or 2. With value 2 and 5 units left
                // this gives 2 tickets; a float of 2.5 is above 1, so no ticket is forced.
                ticketToGive /= GetTicketValue();

                // Check ticket decimals value e.g: 1 x 0,5 = 0, 2 x 0,5 = 1
                // Force give one ticket in case we are progressing
                if (ticketToGive_decimals > 0 && ticketToGive_decimals < 1)
                {
                    Debug.LogError("Force one ticket since decimals is " + ticketToGive_decimals);
                    // With 1 unit left and value 2 the float is 0.5, so one whole ticket is fed
                    // and mi_ticketGiven grows by 2, ending above mi_ticketToGive so the worker
                    // stops sending.
                    ticketToGive = 1;
                }

                if (ticketToGive != 0)
                {
                    mp_TicketEndPointer[iFeeder].un16FeederId = (ushort)iFeeder;
                    if (iFeeder == 0)
                    {
                        // The target is the current counter plus the batch, cast to ushort, so it
                        // wraps modulo 65536 when the counter is near the top.
                        mp_TicketEndPointer[iFeeder].un16Cnt = (ushort)(mp_TicketStartPointer.un16Cnt1 + ticketToGive);
                    }
                    else if (iFeeder == 1)
                    {
                        mp_TicketEndPointer[iFeeder].un16Cnt = (ushort)(mp_TicketStartPointer.un16Cnt2 + ticketToGive);
                    }
                    else if (iFeeder == 2)
                    {
                        mp_TicketEndPointer[iFeeder].un16Cnt = (ushort)(mp_TicketStartPointer.un16Cnt3 + ticketToGive);
                    }
                    else
                    {
                        mp_TicketEndPointer[iFeeder].un16Cnt = (ushort)(mp_TicketStartPointer.un16Cnt4 + ticketToGive);
                    }

                    // On failure the feeder stays idle with mb_FeederError set, and the worker
                    // sends nothing more to it until ResetTicketFeeder clears the flag.
                    vError = KaboomAdrioFxPlusFourFeedersDll.SetTicketFeederCountToFeedAdrio5(mp_TicketEndPointer[iFeeder]);
                    if (vError != KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
                    {
                        Debug.LogError("1 - SendTicketsToFeeder (" + iFeeder + "), vError => " + vError.ToString());
                        mb_FeederError[iFeeder] = true;
                        mb_OnFeederErrorEvent = true;
                    }
                    else
                    {
                        lock (_FeederLock)
                        {
                            mb_IsGivingTicket[iFeeder] = true;
                            // The given total and the busy flag change together under _FeederLock,
                            // so GiveTickets never sees a batch counted as given while the feeder
                            // still reads as idle.
                            mi_ticketGiven[iFeeder] += (ushort)(ticketToGive * GetTicketValue());
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("2 - SendTicketsToFeeder (" + iFeeder + "), vError => " + vError.ToString());
                mb_FeederError[iFeeder] = true;
                mb_OnFeederErrorEvent = true;
            }
        }
    }

    /// <summary>
    /// Ends an active dispense when the feeder reports empty, when the counter reaches the target,
    /// or when the counter has not moved for 6 seconds.
    /// </summary>
    private void IsSendingTicketsToFeederDone(int iFeeder)
    {
        bool isFeederLocked = false;

        if (mb_IsGivingTicket[iFeeder])
        {
            ushort ticketCounter = 0;
            ushort ticketStartPointer_16 = 0;

            // Reads fresh counters into mp_TicketCounter and refreshes the empty flags; the checks
            // below run only when that read succeeded.
            if (IsTicketFeederEmpty(ref mp_TicketCounter, iFeeder))
            {
                if (iFeeder == 0)
                {
                    ticketCounter = mp_TicketCounter.un16Cnt1;
                    ticketStartPointer_16 = mp_TicketStartPointer.un16Cnt1;
                }
                else if (iFeeder == 1)
                {
                    ticketCounter = mp_TicketCounter.un16Cnt2;
                    ticketStartPointer_16 = mp_TicketStartPointer.un16Cnt2;
                }
                else if (iFeeder == 2)
                {
                    ticketCounter = mp_TicketCounter.un16Cnt3;
                    ticketStartPointer_16 = mp_TicketStartPointer.un16Cnt3;
                }
                else
                {
                    ticketCounter = mp_TicketCounter.un16Cnt4;
                    ticketStartPointer_16 = mp_TicketStartPointer.un16Cnt4;
                }

                // Check for jam
                if (ticketCounter < mp_TicketEndPointer[iFeeder].un16Cnt)
                {
                     // Any movement of the counter proves progress, so the jam timer restarts from
                     // zero.
                     if (mi_ticketPreviousCounter[iFeeder] != ticketCounter)
                    {
                        isFeederLocked = false;
                        mf_FeederJamTimer[iFeeder] = 0;
                        mi_ticketPreviousCounter[iFeeder] = ticketCounter;
                     }
                    else if( !isFeederLocked && mf_FeederJamTimer[iFeeder] >= 6)   // after 6 secondes
                    {
                        // Six seconds by mf_FeederJamTimer with no counter change is treated as a
                        // jam.
                        isFeederLocked = true;
                        Debug.Log("*****IsSendingTicketsToFeederDone ERROR");
                    }
                }

                // Clearing mb_IsGivingTicket stops Update's timer and lets the worker start
                // another batch on its next pass.
                if (mb_FeederEmpty[iFeeder] || isFeederLocked || (ticketCounter >= mp_TicketEndPointer[iFeeder].un16Cnt))
                {
                    // Done
                    mb_IsGivingTicket[iFeeder] = false;

                    // Keep count of ticket that were deliverd inside feeder
                    mi_ticketInsideFeeder[iFeeder] += (ushort)(ticketCounter - ticketStartPointer_16);
                    // Counts what this batch fed, measured from the start snapshot and capped at
                    // 2. A start of 10 and a counter of 13 add 3, which is then clipped to
                    // MAX_TICKET_INSIDE_FEEDER.
                    if (mi_ticketInsideFeeder[iFeeder] > MAX_TICKET_INSIDE_FEEDER)
                    {
                        mi_ticketInsideFeeder[iFeeder] = MAX_TICKET_INSIDE_FEEDER;
                    }

                    if (mb_FeederEmpty[iFeeder])
                    {
                        mb_FeederEmpty[iFeeder] = true;
                        mb_OnFeederEmptyEvent = true;
                    }
                    else if(isFeederLocked)
                    {
                        Debug.LogError("3 - IsSendingTicketsToFeederDone (" + iFeeder + "), ticketCounter => " + ticketCounter + " | mp_TicketEndPointer[iFeeder].un16Cnt => " + mp_TicketEndPointer[iFeeder].un16Cnt);
                        // A jam does a partial reset (flags only, totals kept) and then marks the
                        // feeder in error, since that reset clears mb_FeederError.
                        ResetTicketFeeder(iFeeder, false);
                        mb_FeederError[iFeeder] = true;
                        mb_OnFeederErrorEvent = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the ticket value from OperatorMenu and clamps it to 1 or 2: a setting of 0 gives 1 and
    /// a setting of 5 gives 2. It is the divisor between queued units and fed tickets.
    /// </summary>
    private ushort GetTicketValue()
    {
        ushort v = (ushort)OperatorMenu.Instance.TicketValue;

        // Check for bounds
        if (v < 1)
        {
            v = 1;
        }
        else if (v > 2)
        {
            v = 2;
        }

        return v;
    }

    /// <summary>
    /// True while any of the four feeders has an active dispense.
    /// </summary>
    public bool IsTicketFeederBusy()
    {
        for (int iFeeder = 0; iFeeder < NB_FEEDERS; iFeeder++)
        {
            if (mb_IsGivingTicket[iFeeder])
            {
                return true;
            }
        }

        return false;
    }

    public void IsTicketFeederBusy(ref bool bFeeder1, ref bool bFeeder2, ref bool bFeeder3, ref bool bFeeder4)
    {
        bFeeder1 = mb_IsGivingTicket[0];
        bFeeder2 = mb_IsGivingTicket[1];
        bFeeder3 = mb_IsGivingTicket[2];
        bFeeder4 = mb_IsGivingTicket[3];
    }

    /// <summary>
    /// Reports from cached flags only, with no board read: true when any feeder is in error or any
    /// feeder is empty.
    /// </summary>
    public bool IsTicketFeederEmpty()
    {
        for (int iFeeder = 0; iFeeder < NB_FEEDERS; iFeeder++)
        {
            if (mb_FeederError[iFeeder])
            {
                return true;
            }
        }
        if (mb_FeederEmpty[0] || mb_FeederEmpty[1] || mb_FeederEmpty[2] || mb_FeederEmpty[3])
        {
            return true;
        }

        return false;
    }

    public bool IsTicketFeederEmpty(ref bool bFeeder1, ref bool bFeeder2, ref bool bFeeder3, ref bool bFeeder4)
    {
        return IsTicketFeederEmpty(ref mp_TicketCounter, ref bFeeder1, ref bFeeder2, ref bFeeder3, ref bFeeder4);
    }

    /// <summary>
    /// Reads all four feeder states in one board call, writes them to the out flags and to
    /// mb_FeederEmpty and mb_FeederWasEmpty, and returns true if any feeder is empty.
    /// </summary>
    private bool IsTicketFeederEmpty(ref KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy pTicketCounter, ref bool b_Empty1, ref bool b_Empty2, ref bool b_Empty3, ref bool b_Empty4)
    {
        // Every flag starts as empty, so when the board is not ready or the read fails, all four
        // feeders are reported and cached as empty.
        b_Empty1 = true;
        b_Empty2 = true;
        b_Empty3 = true;
        b_Empty4 = true;

        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.GetTicketFeederCountAdrio5(ref pTicketCounter);

            if (vError == KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
            {
                // Bit n of un16AllFeederEmpty is feeder n; a clear bit means that feeder is not
                // empty. For example, 0b0101 marks feeders 0 and 2 empty.
                if ((pTicketCounter.un16AllFeederEmpty & (1 << 0)) != (1 << 0))
                {
                    b_Empty1 = false;
                }

                if ((pTicketCounter.un16AllFeederEmpty & (1 << 1)) != (1 << 1))
                {
                    b_Empty2 = false;
                }

                if ((pTicketCounter.un16AllFeederEmpty & (1 << 2)) != (1 << 2))
                {
                    b_Empty3 = false;
                }

                if ((pTicketCounter.un16AllFeederEmpty & (1 << 3)) != (1 << 3))
                {
                    b_Empty4 = false;
                }
            }
        }

        mb_FeederEmpty[0] = b_Empty1;
        mb_FeederWasEmpty[0] = b_Empty1;

        mb_FeederEmpty[1] = b_Empty2;
        mb_FeederWasEmpty[1] = b_Empty2;

        mb_FeederEmpty[2] = b_Empty3;
        mb_FeederWasEmpty[2] = b_Empty3;

        mb_FeederEmpty[3] = b_Empty4;
        mb_FeederWasEmpty[3] = b_Empty4;

        if (b_Empty1 || b_Empty2 || b_Empty3 || b_Empty4)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Queues a single-feeder empty check for the worker; the answer arrives through the
    /// OnFourFeedersIsEmptyEvent callbacks on a later Update. It always returns true.
    /// </summary>
    public bool AddFeederEmptyTask(int i_Feeder)
    {
        lock (_ListLock)
        {
            m_FeederIdEmptyTask.Add(i_Feeder);
        }
        return true;
    }

    /// <summary>
    /// Reads the board counters into pTicketCounter and updates the empty flags for one feeder
    /// only. The return value tells whether the read succeeded, not whether the feeder is empty.
    /// </summary>
    private bool IsTicketFeederEmpty(ref KaboomAdrioFxPlusFourFeedersDll.AdrioFeededTicketTy pTicketCounter, int i_Feeder)
    {
        bool ry_Wait = false;
        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.GetTicketFeederCountAdrio5(ref pTicketCounter);

            if (vError == KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
            {
                // An index outside 0 to 3 matches no case and is then used to index
                // mb_FeederEmpty.
                ry_Wait = true;
                bool b_Feeder = false;
                switch (i_Feeder)
                {
                    case 0:
                        if ((pTicketCounter.un16AllFeederEmpty & (1 << 0)) == (1 << 0))
                        {
                            b_Feeder = true;
                            Debug.Log("*****TicketFeeder 0 is Empty");
                        }
                        break;
                    case 1:
                        if ((pTicketCounter.un16AllFeederEmpty & (1 << 1)) == (1 << 1))
                        {
                            b_Feeder = true;
                            Debug.Log("*****TicketFeeder 1 is Empty");
                        }
                        break;
                    case 2:
                        if ((pTicketCounter.un16AllFeederEmpty & (1 << 2)) == (1 << 2))
                        {
                            b_Feeder = true;
                            Debug.Log("*****TicketFeeder 2 is Empty");
                        }
                        break;
                    case 3:
                        if ((pTicketCounter.un16AllFeederEmpty & (1 << 3)) == (1 << 3))
                        {
                            b_Feeder = true;
                            Debug.Log("*****TicketFeeder 3 is Empty");
                        }
                        break;
                }

                mb_FeederEmpty[i_Feeder] = b_Feeder;
                mb_FeederWasEmpty[i_Feeder] = b_Feeder;
            }
        }

        return ry_Wait;
    }

    public void IsTicketFeederError(ref bool bFeeder1, ref bool bFeeder2, ref bool bFeeder3, ref bool bFeeder4)
    {
        bFeeder1 = mb_FeederError[0];
        bFeeder2 = mb_FeederError[1];
        bFeeder3 = mb_FeederError[2];
        bFeeder4 = mb_FeederError[3];
    }

    /// <summary>
    /// Clears the empty, error, busy and owed-guard flags of all feeders. A full reset also zeroes
    /// every ticket total and asks the board to zero all four counters; a failed board reset
    /// returns false and raises the feeder error event.
    /// </summary>
    public bool ResetTicketFeeder(bool ab_FullReset = true)
    {
        for (int i = 0; i < NB_FEEDERS; i++)
        {
            mb_FeederEmpty[i] = false;
            mb_FeederError[i] = false;
            mb_FeederWasEmpty[i] = false;
            mb_IsGivingTicket[i] = false;
            mb_FinalTickets[i] = false;
            mb_CalculateTicketOwed[i] = true;
        }

        bool bReset = true;

        // With ab_FullReset false, totals and counters survive, so the tickets still owed can be
        // computed afterwards.
        if (ab_FullReset)
        {
            for (int iFeeder = 0; iFeeder < NB_FEEDERS; iFeeder++)
            {
                ResetTickets(iFeeder);
            }

            if (mb_Ready)
            {
                KaboomAdrioFxPlusFourFeedersDll.AdrioRstTicketFeederCntTy_marshal lo_RstTicketFeederCnt = new KaboomAdrioFxPlusFourFeedersDll.AdrioRstTicketFeederCntTy_marshal();

                lo_RstTicketFeederCnt.TicketFeeder1 = true;
                lo_RstTicketFeederCnt.TicketFeeder2 = true;
                lo_RstTicketFeederCnt.TicketFeeder3 = true;
                lo_RstTicketFeederCnt.TicketFeeder4 = true;

                KaboomAdrioFxPlusFourFeedersDll.AdrioRstTicketFeederCntTy lp_RstTicketFeederCnt = lo_RstTicketFeederCnt.get_AdrioRstTicketFeederCntTy();

                KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.ResetTicketFeederAdrio5(lp_RstTicketFeederCnt);
                if (vError != KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
                {
                    bReset = false;
                    mb_OnFeederErrorEvent = true;
                    Debug.LogError("Error with ticket feeder [ResetTicketFeeder] " + vError.ToString());
                }
            }
        }

        return bReset;
    }

    /// <summary>
    /// Single-feeder form of the reset; an index outside 0 to 3 returns false and changes nothing.
    /// </summary>
    public bool ResetTicketFeeder(int iFeeder, bool ab_FullReset = true)
    {
        if (iFeeder < 0 || iFeeder >= NB_FEEDERS)
        {
            return false;
        }

        // The flags are cleared even when the full reset later fails on the board; the failure
        // shows only through the return value and the pending error event.
        mb_FinalTickets[iFeeder] = false;
        mb_CalculateTicketOwed[iFeeder] = true;

        mb_FeederEmpty[iFeeder] = false;
        mb_FeederError[iFeeder] = false;
        mb_FeederWasEmpty[iFeeder] = false;
        mb_IsGivingTicket[iFeeder] = false;

        bool bReset = true;

        if (ab_FullReset)
        {
            ResetTickets(iFeeder);

            if (mb_Ready)
            {
                KaboomAdrioFxPlusFourFeedersDll.AdrioRstTicketFeederCntTy_marshal lo_RstTicketFeederCnt = new KaboomAdrioFxPlusFourFeedersDll.AdrioRstTicketFeederCntTy_marshal();

                lo_RstTicketFeederCnt.TicketFeeder1 = ((iFeeder == 0) ? true : false);
                lo_RstTicketFeederCnt.TicketFeeder2 = ((iFeeder == 1) ? true : false);
                lo_RstTicketFeederCnt.TicketFeeder3 = ((iFeeder == 2) ? true : false);
                lo_RstTicketFeederCnt.TicketFeeder4 = ((iFeeder == 3) ? true : false);

                KaboomAdrioFxPlusFourFeedersDll.AdrioRstTicketFeederCntTy lp_RstTicketFeederCnt = lo_RstTicketFeederCnt.get_AdrioRstTicketFeederCntTy();

                KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR vError = KaboomAdrioFxPlusFourFeedersDll.ResetTicketFeederAdrio5(lp_RstTicketFeederCnt);
                if (vError != KaboomAdrioFxPlusFourFeedersDll.KABOOM_DLL_ERROR.NO_ERROR)
                {
                    bReset = false;
                    mb_OnFeederErrorEvent = true;
                    Debug.LogError("Error with ticket feeder [ResetTicketFeeder] " + vError.ToString());
                }
            }
        }

        return bReset;
    }

    /// <summary>
    /// Converts the player-light mask into the board's descriptor, one field per player, and queues
    /// it for the worker. Nothing is queued when the board is not connected, and the return value
    /// is false on every path.
    /// </summary>
    public bool ClearPlayerLight(KaboomOutput.OutputPlayerLight i_Mask)
    {
        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy_marshal lo_MaskTy = new KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy_marshal();

            lo_MaskTy.Player1Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P1) == KaboomOutput.OutputPlayerLight.OUTPUT_P1) ? true : false;
            lo_MaskTy.Player2Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P2) == KaboomOutput.OutputPlayerLight.OUTPUT_P2) ? true : false;
            lo_MaskTy.Player3Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P3) == KaboomOutput.OutputPlayerLight.OUTPUT_P3) ? true : false;
            lo_MaskTy.Player4Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P4) == KaboomOutput.OutputPlayerLight.OUTPUT_P4) ? true : false;

            KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy lp_MaskTy = lo_MaskTy.get_AdrioPlayerButtonLightTy();

            lock (_ListLock)
            {
                mo_ClearPlayerButtonLight.Add(lp_MaskTy);
            }
        }

        return false;
    }

    public bool SetPlayerLight(KaboomOutput.OutputPlayerLight i_Mask)
    {
        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy_marshal lo_MaskTy = new KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy_marshal();

            lo_MaskTy.Player1Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P1) == KaboomOutput.OutputPlayerLight.OUTPUT_P1) ? true : false;
            lo_MaskTy.Player2Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P2) == KaboomOutput.OutputPlayerLight.OUTPUT_P2) ? true : false;
            lo_MaskTy.Player3Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P3) == KaboomOutput.OutputPlayerLight.OUTPUT_P3) ? true : false;
            lo_MaskTy.Player4Light = ((i_Mask & KaboomOutput.OutputPlayerLight.OUTPUT_P4) == KaboomOutput.OutputPlayerLight.OUTPUT_P4) ? true : false;

            KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonLightTy lp_MaskTy = lo_MaskTy.get_AdrioPlayerButtonLightTy();

            lock (_ListLock)
            {
                mo_SetPlayerButtonLight.Add(lp_MaskTy);
            }
        }

        return false;
    }

    /// <summary>
    /// Same pattern as the player lights for the four coin outputs: translate the mask, queue the
    /// descriptor, let the worker send it.
    /// </summary>
    public bool ClearCoinOutput(KaboomOutput.OutputCoin i_Mask)
    {
        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy_marshal lo_MaskTy = new KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy_marshal();

            lo_MaskTy.Coin1Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C1) == KaboomOutput.OutputCoin.OUTPUT_C1) ? true : false;
            lo_MaskTy.Coin2Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C2) == KaboomOutput.OutputCoin.OUTPUT_C2) ? true : false;
            lo_MaskTy.Coin3Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C3) == KaboomOutput.OutputCoin.OUTPUT_C3) ? true : false;
            lo_MaskTy.Coin4Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C4) == KaboomOutput.OutputCoin.OUTPUT_C4) ? true : false;

            KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy lp_MaskTy = lo_MaskTy.get_AdrioCoinOutputTy();

            lock (_ListLock)
            {
                mo_ClearCoinOutput.Add(lp_MaskTy);
            }
        }

        return false;
    }

    public bool SetCoinOutput(KaboomOutput.OutputCoin i_Mask)
    {
        if (mb_Ready)
        {
            KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy_marshal lo_MaskTy = new KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy_marshal();

            lo_MaskTy.Coin1Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C1) == KaboomOutput.OutputCoin.OUTPUT_C1) ? true : false;
            lo_MaskTy.Coin2Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C2) == KaboomOutput.OutputCoin.OUTPUT_C2) ? true : false;
            lo_MaskTy.Coin3Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C3) == KaboomOutput.OutputCoin.OUTPUT_C3) ? true : false;
            lo_MaskTy.Coin4Output = ((i_Mask & KaboomOutput.OutputCoin.OUTPUT_C4) == KaboomOutput.OutputCoin.OUTPUT_C4) ? true : false;

            KaboomAdrioFxPlusFourFeedersDll.AdrioCoinOutputTy lp_MaskTy = lo_MaskTy.get_AdrioCoinOutputTy();

            lock (_ListLock)
            {
                mo_SetCoinOutput.Add(lp_MaskTy);
            }
        }

        return false;
    }

    /// <summary>
    /// A duty cycle of 0 is refused with false, values above 100 are clamped to 100, and everything
    /// else is queued for the worker.
    /// </summary>
    public bool StartMotorPwm(KaboomOutput.MotorPwmId MotorId, byte un8PwmDutyCycle, ushort iMsDuration)
    {
        // Ignore low values
        if (un8PwmDutyCycle < 1)
        {
            return false;
        }

        if (un8PwmDutyCycle > 100)
        {
            un8PwmDutyCycle = 100;
        }

        lock (_ListLock)
        {
            mo_PwmCycleEvents.Add(new PwmCycleEvent((byte)MotorId, un8PwmDutyCycle, iMsDuration));
        }

        return true;
    }

    /// <summary>
    /// Queues a 0/0 event, which the worker turns into StopMotorPwm.
    /// </summary>
    public bool StopMotorPwm(KaboomOutput.MotorPwmId MotorId)
    {
        lock (_ListLock)
        {
            mo_PwmCycleEvents.Add(new PwmCycleEvent((byte)MotorId, 0, 0));
        }
        return true;
    }


    public void IncrementCounter(KaboomOutput.OutputExtended i_CounterId)
    {
    }

    private IEnumerator IncrementMechanicalCounter(KaboomOutput.OutputExtended i_CounterId)
    {
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Board callback with cumulative coin counts. Only input 1 of doors 1 to 3 is read, and door 4
    /// is fixed at 0, so its difference is always 0.
    /// </summary>
    private static void OnAdrioCoinEvent(KaboomAdrioFxPlusFourFeedersDll.AdrioCoinCounterEvtTy CoinCounterEvent)
    {
        mi_Coins.Coins1 = CoinCounterEvent.Door1.un16CoinInput1;
        mi_Coins.Coins2 = CoinCounterEvent.Door2.un16CoinInput1;
        mi_Coins.Coins3 = CoinCounterEvent.Door3.un16CoinInput1;
        mi_Coins.Coins4 = 0;

        if (mi_Coins.Coins1 != mi_PreviousCoins.Coins1 ||
            mi_Coins.Coins2 != mi_PreviousCoins.Coins2 ||
            mi_Coins.Coins3 != mi_PreviousCoins.Coins3 ||
            mi_Coins.Coins4 != mi_PreviousCoins.Coins4)
        {
            // Differences are cast to ushort, so a counter wrap still gives the right increase:
            // previous 65535 and current 1 give 2.
            mi_DiffCoins.Coins1 = (ushort)(mi_Coins.Coins1 - mi_PreviousCoins.Coins1);
            mi_DiffCoins.Coins2 = (ushort)(mi_Coins.Coins2 - mi_PreviousCoins.Coins2);
            mi_DiffCoins.Coins3 = (ushort)(mi_Coins.Coins3 - mi_PreviousCoins.Coins3);
            mi_DiffCoins.Coins4 = (ushort)(mi_Coins.Coins4 - mi_PreviousCoins.Coins4);

            mi_PreviousCoins.Coins1 = mi_Coins.Coins1;
            mi_PreviousCoins.Coins2 = mi_Coins.Coins2;
            mi_PreviousCoins.Coins3 = mi_Coins.Coins3;
            mi_PreviousCoins.Coins4 = mi_Coins.Coins4;

            // An event is queued only when some door rose; it carries increases, not totals.
            if (mi_DiffCoins.Coins1 != 0 || mi_DiffCoins.Coins2 != 0 || mi_DiffCoins.Coins3 != 0 || mi_DiffCoins.Coins4 != 0)
            {
                lock (Instance._ListLock)
                {
                    Instance.m_CoinEvents.Add(new CoinCountEvent(mi_DiffCoins.Coins1, mi_DiffCoins.Coins2, mi_DiffCoins.Coins3, mi_DiffCoins.Coins4));
                }
            }
        }
    }

    /// <summary>
    /// Board callback with the whole keypad state; bits that differ from the previous state become
    /// press or release events. The previous and current values are static and shared with no lock.
    /// </summary>
    private static void OnAdrioKeyboardEvent(KaboomAdrioFxPlusFourFeedersDll.AdrioKeypadTy KeypadEvent)
    {
        iPreviousKeypad = iCurrentKeypad;
        iCurrentKeypad = KeypadEvent.un16AllKeys;

        // XOR keeps only changed bits. From 0b0000 to 0b0110 the result is 0b0110: two presses,
        // bits 1 and 2, and nothing for bits 0 and 3.
        int iToNotify = iCurrentKeypad ^ iPreviousKeypad;

        // Something to notify ?
        if (iToNotify != 0)
        {
            lock (Instance._ListLock)
            {
                // KEYBOARD EVENTS
                if ((iToNotify & 1) == 1)
                {
                    // Bit 0 is the operator key and gives a single event.
                    if ((iCurrentKeypad & 1) == 1)
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_OPERATOR_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_OPERATOR_RELEASE);
                    }
                }

                if ((iToNotify & 2) == 2)
                {
                    // Bits 1 to 3 each give two events, a menu navigation event and a player
                    // attack event, so one physical key serves both menus and play.
                    if ((iCurrentKeypad & 2) == 2)
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_DOWN_PRESS);
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_ATTACK_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_DOWN_RELEASE);
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_ATTACK_RELEASE);
                    }
                }

                if ((iToNotify & 4) == 4)
                {
                    if ((iCurrentKeypad & 4) == 4)
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_SELECT_PRESS);
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_ATTACK_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_SELECT_RELEASE);
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_ATTACK_RELEASE);
                    }
                }

                if ((iToNotify & 8) == 8)
                {
                    if ((iCurrentKeypad & 8) == 8)
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_UP_PRESS);
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_ATTACK_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_UP_RELEASE);
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_ATTACK_RELEASE);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Board callback with all player-button bits; each changed bit becomes one press or release
    /// event. Bits 0 to 3 belong to player 1, 4 to 7 to player 2 and 8 to 11 to player 3, in the
    /// order down, up, left, right; higher bits produce no event.
    /// </summary>
    private static void OnPlayerButtonEvent(KaboomAdrioFxPlusFourFeedersDll.AdrioPlayerButtonTy PlayerButtonEvent)
    {
        iPreviousPlayerButtons = iCurrentPlayerButtons;
        iCurrentPlayerButtons = PlayerButtonEvent.un16AllButton;

        // Only bits that changed since the last callback are reported, so a state repeated by the
        // board gives no events.
        int iToNotify = iCurrentPlayerButtons ^ iPreviousPlayerButtons;

        // Something to notify ?
        if (iToNotify != 0)
        {
            lock (Instance._ListLock)
            {
                if ((iToNotify & (1 << 1)) == (1 << 1))
                {
                    if ((iCurrentPlayerButtons & (1 << 1)) == (1 << 1))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_UP_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_UP_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 0)) == (1 << 0))
                {
                    if ((iCurrentPlayerButtons & (1 << 0)) == (1 << 0))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_DOWN_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_DOWN_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 3)) == (1 << 3))
                {
                    if ((iCurrentPlayerButtons & (1 << 3)) == (1 << 3))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_RIGHT_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_RIGHT_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 2)) == (1 << 2))
                {
                    if ((iCurrentPlayerButtons & (1 << 2)) == (1 << 2))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_LEFT_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER1_LEFT_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 5)) == (1 << 5))
                {
                    if ((iCurrentPlayerButtons & (1 << 5)) == (1 << 5))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_UP_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_UP_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 4)) == (1 << 4))
                {
                    if ((iCurrentPlayerButtons & (1 << 4)) == (1 << 4))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_DOWN_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_DOWN_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 7)) == (1 << 7))
                {
                    if ((iCurrentPlayerButtons & (1 << 7)) == (1 << 7))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_RIGHT_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_RIGHT_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 6)) == (1 << 6))
                {
                    if ((iCurrentPlayerButtons & (1 << 6)) == (1 << 6))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_LEFT_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER2_LEFT_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 9)) == (1 << 9))
                {
                    if ((iCurrentPlayerButtons & (1 << 9)) == (1 << 9))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_UP_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_UP_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 8)) == (1 << 8))
                {
                    if ((iCurrentPlayerButtons & (1 << 8)) == (1 << 8))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_DOWN_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_DOWN_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 11)) == (1 << 11))
                {
                    if ((iCurrentPlayerButtons & (1 << 11)) == (1 << 11))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_RIGHT_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_RIGHT_RELEASE);
                    }
                }

                if ((iToNotify & (1 << 10)) == (1 << 10))
                {
                    if ((iCurrentPlayerButtons & (1 << 10)) == (1 << 10))
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_LEFT_PRESS);
                    }
                    else
                    {
                        Instance.m_ButtonEvents.Add(KaboomButton.Button.BUTTON_PLAYER3_LEFT_RELEASE);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only between a successful scan in _Initialize and CloseLib.
    /// </summary>
    public bool IsKaboomConnected()
    {
        return mb_Ready;
    }

    public int GetFirmwareRevision()
    {
        return mi_FirmwareRevision;
    }

    public delegate void OnKeyEvent(KaboomButton.Button aun16Button);
    public delegate void OnCoinEvent(ushort aUn16CoinCount1, ushort aUn16CoinCount2, ushort aUn16CoinCount3, ushort aUn16CoinCount4);
    public delegate void OnFeederEmptyEvent();
    public delegate void OnFeederErrorEvent();
    /// <summary>
    /// Raised from Update with the cached empty state of all four feeders when the worker has
    /// flagged an empty feeder.
    /// </summary>
    public delegate void OnFourFeedersEmptyEvent(bool b_Empty1, bool b_Empty2, bool b_Empty3, bool b_Empty4);
    /// <summary>
    /// Raised from Update once for each AddFeederEmptyTask whose board read succeeded.
    /// </summary>
    public delegate void OnFourFeedersIsEmptyEvent(int iFeeder, bool bEmpty);
}
