/*
 * Holds the cabinet's operator settings and play counters in one nested save object, and exposes
 * them through null-safe getters on a singleton component. The singleton registers load, save and
 * reset callbacks with SaveGameManager. LoadGame or ResetData fills m_SaveInfo before anything
 * else reads it. The binary stream is the save object followed by m_HardMode, and older files are
 * read field by field according to the file version. Input from the keyboard, the cabinet button
 * or the coin counters routes into ToggleOperatorMenu or the too-many-coins flag. Per-game win and
 * loss calls move a jackpot difficulty rate that decays linearly between wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DRAVATRO.Audio;
using DRAVATRO;
using DRAVATRO.Serialization;
using System.IO;

/// <summary>
/// Operator Menu and global machine setting save file handling
/// </summary>
public class OperatorMenu : DRAVATRO.Singleton<OperatorMenu>
{
    /// <summary>
    /// Parameterless callbacks raised when the operator popup closes or opens, when stats are reset
    /// and when credits are cleared; subscribers attach through the Register/Unregister pairs
    /// further down.
    /// </summary>
    public delegate void OnOperatorPopupResume();

    public delegate void OnOperatorPopupStart();

    public delegate void OnStatsReset();

    public delegate void OnClearCredits();

    /// <summary>
    /// Plain data object holding every persisted operator setting and counter, with ReadBinary and
    /// WriteBinary mirroring each other field for field. Reordering a write without the matching
    /// read shifts every later field in the stream.
    /// </summary>
    public class OperatorMenuSaveInfo : IDravatroSerializable
    {
        public int m_CreditsPerGame;

        public int m_GameAudioVolume;

        public int m_AttractAudioVolume;

        public int m_PaymentType;

        /// <summary>
        /// Written and read after the lifetime and since-reset counters, not with the other
        /// settings at the start of the stream.
        /// </summary>
        public int m_BossValue;

        /// <summary>
        /// Appears twice in the stream, once near the start and once after m_BossValue; on load the
        /// second value overwrites the first.
        /// </summary>
        public int m_Difficulty;

        public int m_Language;

        public int m_ContinueCost;

        public int m_ContinueAmount;

        public int m_WorldSelection;

        public int m_WorldTimer;

        public int m_StartGameFailSafeTimer;

        public int m_CanShareCredits;

        public int m_RedemptionMode;

        public int m_ElectronicTicket;

        /// <summary>
        /// Only m_JackpotTicket in this redemption group is gated to version 2 when reading;
        /// m_MinimumTicket, m_TicketValue and m_PointPerTicket are always read.
        /// </summary>
        public int m_MinimumTicket;

        public int m_TicketValue;

        public int m_PointPerTicket;

        // V2 settings
        public int m_JackpotTicket;

        public int m_IsNewJersey;

        public int m_FixedTickets;

        public int m_RedemptionUnit;

        public int m_AverageGameBonus;

        // V4 settings
        public int m_TicketHelicopters;

        // V5 settings
        public int m_LedOption;

        /// <summary>
        /// Read together with m_LedOption only from version 5 files, so both keep their prior
        /// values when an older file is loaded.
        /// </summary>
        public int m_ReplayCountdown;

        // Other  
        // Lifetime stats
        public int m_LT_Games;

        /// <summary>
        /// Grows by the coin amount passed to AddCredits, not by one per call.
        /// </summary>
        public int m_LT_Credits;

        public int m_LT_ContinuesTakenTotal;

        public int m_LT_ContinuesOfferedTotal;

        public int m_LT_ContinuesTakenSingle;

        public int m_LT_ContinuesOfferedSingle;

        public int m_LT_ContinuesTakenMulti;

        public int m_LT_ContinuesOfferedMulti;

        /// <summary>
        /// Surfaced to the outer class as LifeTimeJackpots; no ResetStats clears it and no
        /// since-reset twin exists.
        /// </summary>
        public int m_LT_Bonus;

        // Lifetime stats since last reset
        public int m_LR_Games;

        public int m_LR_Credits;

        public int m_LR_ContinuesTakenTotal;

        public int m_LR_ContinuesOfferedTotal;

        public int m_LR_ContinuesTakenSingle;

        public int m_LR_ContinuesOfferedSingle;

        public int m_LR_ContinuesTakenMulti;

        public int m_LR_ContinuesOfferedMulti;

        /// <summary>
        /// m_LR_Day, m_LR_Month and m_LR_Year together record the local calendar date on which
        /// ResetData or ResetStats last ran.
        /// </summary>
        public int m_LR_Day;

        public int m_LR_Month;

        public int m_LR_Year;

        /// <summary>
        /// Filled with 8500 random characters by the outer ResetData and written to the stream as a
        /// single string.
        /// </summary>
        public string m_HugeStringToSave;

        /// <summary>
        /// False on a new object; the outer Start calls OverrideMachineSettings once while it is
        /// false, and that method sets it to true so the override is not repeated after the next
        /// save.
        /// </summary>
        public bool m_OverriddenMachineSettings;

        public int m_GunFrequence;

        /// <summary>
        /// One flag per gun slot; the outer TargetNumbreOfGun counts the true entries.
        /// </summary>
        public List<Boolean> m_GunEnable;


        // this enable us to store various amount of stat on a per level basis
        public Dictionary<int, int> m_FailCounterPerLevel;

        /// <summary>
        /// The three per-level dictionaries are not written by WriteBinary or read by ReadBinary,
        /// so their counts live only in memory.
        /// </summary>
        public Dictionary<int, int> m_NbOfGamesPlayedPerLevel;

        public Dictionary<int, int> m_WinCounterPerLevel;

        /// <summary>
        /// Default constructor
        /// </summary>
        public OperatorMenuSaveInfo()
        {
            // Both this value and the gun list are set here and not in ResetData, so ResetData
            // leaves them as the constructor made them.
            m_GunFrequence = 1;


            // Four entries, all enabled, so TargetNumbreOfGun reports 4 on a new object.
            List<Boolean>listGun = new List<Boolean>(4);
            listGun.Add(true);
            listGun.Add(true);
            listGun.Add(true);
            listGun.Add(true);
            m_GunEnable = listGun;

            // Created empty here; only ResetData pads them with keys 0 to 14 through
            // CheckDictionaries.
            m_FailCounterPerLevel = new Dictionary<int, int>();
            m_NbOfGamesPlayedPerLevel = new Dictionary<int, int>();
            m_WinCounterPerLevel = new Dictionary<int, int>();
        }

        /// <summary>
        /// Resets the data
        /// </summary>
        public void ResetData()
        {
            // One credit per game; the outer IsFreeGameMode treats 0 as free play.
            m_CreditsPerGame = 1;
            // Volumes use 20 as the 0 dB reference in ChangeAudioVolume, so both defaults play at
            // full mixer level.
            m_GameAudioVolume = 20;
            m_AttractAudioVolume = 20;
            // Swipe card is the default payment, so IsCreditsPaymentType is false after a reset.
            m_PaymentType = PAYMENT_TYPE_SWIPE_CARD;
            m_BossValue = 10;
            m_Difficulty = 0;
            m_Language = 0;

            // Redemption settings
            m_RedemptionMode = (int) DRAVATRO.RedemptionMode.ENABLED;
            m_ElectronicTicket = (int) DRAVATRO.ElectronicRedemption.PAPER_TICKET_REDEMPTION;
            m_MinimumTicket = 0;
            m_TicketValue = 1;
            m_PointPerTicket = 70000;
            m_JackpotTicket = 1000;
            m_IsNewJersey = 0;
            m_FixedTickets = 0;
            m_RedemptionUnit = REDEMPTION_UNIT_TICKET;
            m_AverageGameBonus = 150;

            // Continues
            m_ContinueCost = 4;
            m_ContinueAmount = 2;

            // attrac mode
            m_WorldSelection = (int) AttractWindow.WORLD_SELECT_ENABLED;
            m_WorldTimer = 15;

            m_StartGameFailSafeTimer = 15;

            m_CanShareCredits = 0;

            m_TicketHelicopters = 1;

            m_LedOption = (int) DRAVATRO.LedOption.LedOption_Classic;
            m_ReplayCountdown = 30;

            // Lifetime stats
            m_LT_Games = 0;
            m_LT_Credits = 0;

            // Lifetime stats since last reset
            m_LR_Games = 0;
            m_LR_Credits = 0;
            // The since-reset date starts at today's local date, matching what ResetStats stamps
            // later.
            m_LR_Day = DateTime.Now.Day;
            m_LR_Month = DateTime.Now.Month;
            m_LR_Year = DateTime.Now.Year;

            m_LT_ContinuesTakenTotal = 0;
            m_LR_ContinuesTakenTotal = 0;
            m_LT_ContinuesOfferedTotal = 0;
            m_LR_ContinuesOfferedTotal = 0;

            m_LT_ContinuesTakenSingle = 0;
            m_LR_ContinuesTakenSingle = 0;
            m_LT_ContinuesOfferedSingle = 0;
            m_LR_ContinuesOfferedSingle = 0;

            m_LT_ContinuesTakenMulti = 0;
            m_LR_ContinuesTakenMulti = 0;
            m_LT_ContinuesOfferedMulti = 0;
            m_LR_ContinuesOfferedMulti = 0;

            m_LT_Bonus = 0;

            // Replaces any existing dictionaries, which discards per-level counts before they are
            // re-seeded with zeros.
            m_FailCounterPerLevel = new Dictionary<int, int>();
            m_NbOfGamesPlayedPerLevel = new Dictionary<int, int>();
            m_WinCounterPerLevel = new Dictionary<int, int>();

            CheckDictionaries();
        }

        /// <summary>
        /// Applies the same key padding to all three per-level dictionaries.
        /// </summary>
        private void CheckDictionaries()
        {
            FillDictionaries(m_FailCounterPerLevel);
            FillDictionaries(m_NbOfGamesPlayedPerLevel);
            FillDictionaries(m_WinCounterPerLevel);
        }

        // m_FailCounterPerLevel, m_NbOfGamesPlayedPerLevel and m_WinCounterPerLevel are currently based on the world number. There's apparently 15 world
        // cf GameTable and UniqueIdManager
        private void FillDictionaries(Dictionary<int, int> i_Dict, int i_Values = 0)
        {
            // Adds keys 0 through 14 that are missing, with value i_Values; existing keys keep
            // their counts, so calling this twice on the same dictionary changes nothing.
            for (int i = 0; i < 15; i++)
            {
                if (!i_Dict.ContainsKey(i))
                {
                    i_Dict.Add(i, i_Values);
                }
            }
        }

        /// <summary>
        /// Compares against the outer class constant, so 0 means credits and 1 means swipe card.
        /// </summary>
        public bool IsCreditsPaymentType()
        {
            return m_PaymentType == PAYMENT_TYPE_CREDITS;
        }


        /// <summary>
        /// Every counter mutator bumps the lifetime and the since-reset copy together, so
        /// since-reset values stay at or below lifetime ones until stats are edited directly.
        /// </summary>
        public void AddGame()
        {
            m_LT_Games++;
            m_LR_Games++;
        }

        /// <summary>
        /// true selects the lifetime value, false the value since the last ResetStats.
        /// </summary>
        public int GetGames(bool LT)
        {
            if (LT)
            {
                return m_LT_Games;
            }

            return m_LR_Games;
        }

        /// <summary>
        /// Single-player and multi-player mutators both also bump the shared totals, so while
        /// counts go only through these methods, total taken equals single plus multi.
        /// </summary>
        public void AddContinuesTakenSingle()
        {
            m_LT_ContinuesTakenSingle++;
            m_LR_ContinuesTakenSingle++;
            AddContinuesTaken();
        }

        public void AddContinuesTakenMulti()
        {
            m_LT_ContinuesTakenMulti++;
            m_LR_ContinuesTakenMulti++;
            AddContinuesTaken();
        }


        /// <summary>
        /// Private so that totals only change together with a single or multi counter.
        /// </summary>
        private void AddContinuesTaken()
        {
            m_LT_ContinuesTakenTotal++;
            m_LR_ContinuesTakenTotal++;
        }


        /// <summary>
        /// Mirrors the taken counters: each offer increments its own pair and the total pair.
        /// </summary>
        public void AddContinuesOfferedSingle()
        {
            m_LT_ContinuesOfferedSingle++;
            m_LR_ContinuesOfferedSingle++;
            AddContinuesOffered();
        }

        public void AddContinuesOfferedMulti()
        {
            m_LT_ContinuesOfferedMulti++;
            m_LR_ContinuesOfferedMulti++;
            AddContinuesOffered();
        }

        private void AddContinuesOffered()
        {
            m_LT_ContinuesOfferedTotal++;
            m_LR_ContinuesOfferedTotal++;
        }

        public int GetContinuesTakenTotal(bool LT)
        {
            if (LT)
            {
                return m_LT_ContinuesTakenTotal;
            }

            return m_LR_ContinuesTakenTotal;
        }


        public int GetContinuesOfferedTotal(bool LT)
        {
            if (LT)
            {
                return m_LT_ContinuesOfferedTotal;
            }

            return m_LR_ContinuesOfferedTotal;
        }


        /// <summary>
        /// Adds the amount to both credit counters, then asks the operator singleton to close an
        /// open operator popup. That close happens only in attract mode, because the call passes
        /// false.
        /// </summary>
        public void AddCredits(int coins)
        {
            m_LT_Credits = m_LT_Credits + coins;
            m_LR_Credits = m_LR_Credits + coins;
            DRAVATRO.Singleton<OperatorMenu>.Instance.ToggleOperatorMenu(false);
        }

        public int GetCredits(bool LT)
        {
            if (LT)
            {
                return m_LT_Credits;
            }

            return m_LR_Credits;
        }


        /// <summary>
        /// Zeroes only the since-reset counters and restamps the date; lifetime counters,
        /// m_LT_Bonus and settings are untouched.
        /// </summary>
        public void ResetStats()
        {
            m_LR_Games = 0;
            m_LR_Credits = 0;

            m_LR_ContinuesTakenTotal = 0;
            m_LR_ContinuesOfferedTotal = 0;

            m_LR_ContinuesTakenSingle = 0;
            m_LR_ContinuesOfferedSingle = 0;

            m_LR_ContinuesTakenMulti = 0;
            m_LR_ContinuesOfferedMulti = 0;

            m_LR_Day = DateTime.Now.Day;
            m_LR_Month = DateTime.Now.Month;
            m_LR_Year = DateTime.Now.Year;
        }

        /// <summary>
        /// The stream order here must match WriteBinary exactly. Fields that only newer versions
        /// contain are skipped for older files and keep whatever value the object already held.
        /// </summary>
        public IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
        {
            // The version reported by SaveGameManager decides which optional fields this read
            // consumes from the stream.
            int iCurrentVersion = SaveGameManager.Instance.GetCurrentFileVersion();

            DravatroSerializer<int>.Read(aInput, ref m_CreditsPerGame);
            DravatroSerializer<int>.Read(aInput, ref m_GameAudioVolume);
            DravatroSerializer<int>.Read(aInput, ref m_AttractAudioVolume);
            DravatroSerializer<int>.Read(aInput, ref m_PaymentType);
            DravatroSerializer<int>.Read(aInput, ref m_Difficulty);
            DravatroSerializer<int>.Read(aInput, ref m_Language);


            DravatroSerializer<int>.Read(aInput, ref m_WorldSelection);
            DravatroSerializer<int>.Read(aInput, ref m_WorldTimer);

            DravatroSerializer<int>.Read(aInput, ref m_StartGameFailSafeTimer);


            // Fields from here on follow the string, so any length mismatch in it misaligns every
            // later read.
            DravatroSerializer<string>.Read(aInput, ref m_HugeStringToSave);

            // Version 2
            DravatroSerializer<int>.Read(aInput, ref m_RedemptionMode);

            // A version 2 file has no electronic ticket value between redemption mode and minimum
            // ticket, so this read is skipped for it.
            if (iCurrentVersion >= 3)
            {
                DravatroSerializer<int>.Read(aInput, ref m_ElectronicTicket);
            }

            DravatroSerializer<int>.Read(aInput, ref m_MinimumTicket);
            DravatroSerializer<int>.Read(aInput, ref m_TicketValue);
            DravatroSerializer<int>.Read(aInput, ref m_PointPerTicket);

            // Version 1 files go straight from points per ticket to the New Jersey flag.
            if (iCurrentVersion >= 2)
            {
                DravatroSerializer<int>.Read(aInput, ref m_JackpotTicket);
            }

            DravatroSerializer<int>.Read(aInput, ref m_IsNewJersey);
            DravatroSerializer<int>.Read(aInput, ref m_FixedTickets);
            DravatroSerializer<int>.Read(aInput, ref m_RedemptionUnit);

            DravatroSerializer<int>.Read(aInput, ref m_AverageGameBonus);

            // Ticket helicopters exist only from version 4, and LED option plus replay countdown
            // only from version 5.
            if (iCurrentVersion >= 4)
            {
                DravatroSerializer<int>.Read(aInput, ref m_TicketHelicopters);
            }

            if (iCurrentVersion >= 5)
            {
                DravatroSerializer<int>.Read(aInput, ref m_LedOption);
                DravatroSerializer<int>.Read(aInput, ref m_ReplayCountdown);
            }
            
            // The lifetime and since-reset counters are interleaved in a fixed order that differs
            // from the declaration order; WriteBinary uses the same order.
            DravatroSerializer<int>.Read(aInput, ref m_LT_Games);
            DravatroSerializer<int>.Read(aInput, ref m_LT_Credits);
            DravatroSerializer<int>.Read(aInput, ref m_LT_ContinuesTakenTotal);
            DravatroSerializer<int>.Read(aInput, ref m_LT_Bonus);

            DravatroSerializer<int>.Read(aInput, ref m_LR_Games);
            DravatroSerializer<int>.Read(aInput, ref m_LR_Credits);
            DravatroSerializer<int>.Read(aInput, ref m_LR_Day);
            DravatroSerializer<int>.Read(aInput, ref m_LR_Month);
            DravatroSerializer<int>.Read(aInput, ref m_LR_Year);

            DravatroSerializer<int>.Read(aInput, ref m_LR_ContinuesTakenTotal);
            DravatroSerializer<int>.Read(aInput, ref m_LT_ContinuesOfferedTotal);
            DravatroSerializer<int>.Read(aInput, ref m_LR_ContinuesOfferedTotal);

            DravatroSerializer<int>.Read(aInput, ref m_LT_ContinuesTakenSingle);
            DravatroSerializer<int>.Read(aInput, ref m_LR_ContinuesTakenSingle);
            DravatroSerializer<int>.Read(aInput, ref m_LT_ContinuesOfferedSingle);
            DravatroSerializer<int>.Read(aInput, ref m_LR_ContinuesOfferedSingle);

            DravatroSerializer<int>.Read(aInput, ref m_LT_ContinuesTakenMulti);
            DravatroSerializer<int>.Read(aInput, ref m_LR_ContinuesTakenMulti);
            DravatroSerializer<int>.Read(aInput, ref m_LT_ContinuesOfferedMulti);
            DravatroSerializer<int>.Read(aInput, ref m_LR_ContinuesOfferedMulti);

            // m_Difficulty is read again here and replaces the value read near the start.
            DravatroSerializer<int>.Read(aInput, ref m_BossValue);
            DravatroSerializer<int>.Read(aInput, ref m_Difficulty);
            DravatroSerializer<int>.Read(aInput, ref m_ContinueCost);
            DravatroSerializer<int>.Read(aInput, ref m_ContinueAmount);
            // Reads the gun list through the collection overload, replacing the four-entry list
            // made by the constructor.
            DravatroSerializer<List<bool>, bool>.Read(aInput, ref m_GunEnable);
            DravatroSerializer<int>.Read(aInput, ref m_GunFrequence);
            DravatroSerializer<int>.Read(aInput, ref m_CanShareCredits);

            // V3 new settings
            if (iCurrentVersion >= 3)
            {
                // Files older than version 3 leave the flag false, which makes Start run
                // OverrideMachineSettings for them.
                DravatroSerializer<bool>.Read(aInput, ref m_OverriddenMachineSettings);
            }

            // Returns the same instance so the serializer can hand back the filled object.
            return this;
        }

        /// <summary>
        /// Always writes every field of the newest layout with no version checks, so a file written
        /// here is meant to be read back with the current version.
        /// </summary>
        public void WriteBinary(System.IO.BinaryWriter aOutput)
        {
            DravatroSerializer<int>.Write(aOutput, m_CreditsPerGame);
            DravatroSerializer<int>.Write(aOutput, m_GameAudioVolume);
            DravatroSerializer<int>.Write(aOutput, m_AttractAudioVolume);
            DravatroSerializer<int>.Write(aOutput, m_PaymentType);
            DravatroSerializer<int>.Write(aOutput, m_Difficulty);
            DravatroSerializer<int>.Write(aOutput, m_Language);

            DravatroSerializer<int>.Write(aOutput, m_WorldSelection);
            DravatroSerializer<int>.Write(aOutput, m_WorldTimer);
            DravatroSerializer<int>.Write(aOutput, m_StartGameFailSafeTimer);

            // The string is written between the attract settings and the redemption block,
            // matching the read position.
            DravatroSerializer<string>.Write(aOutput, m_HugeStringToSave);

            // Version 2
            DravatroSerializer<int>.Write(aOutput, m_RedemptionMode);
            DravatroSerializer<int>.Write(aOutput, m_ElectronicTicket);
            DravatroSerializer<int>.Write(aOutput, m_MinimumTicket);
            DravatroSerializer<int>.Write(aOutput, m_TicketValue);
            DravatroSerializer<int>.Write(aOutput, m_PointPerTicket);
            DravatroSerializer<int>.Write(aOutput, m_JackpotTicket);
            DravatroSerializer<int>.Write(aOutput, m_IsNewJersey);
            DravatroSerializer<int>.Write(aOutput, m_FixedTickets);
            DravatroSerializer<int>.Write(aOutput, m_RedemptionUnit);
            DravatroSerializer<int>.Write(aOutput, m_AverageGameBonus);
            DravatroSerializer<int>.Write(aOutput, m_TicketHelicopters);
            // v5
            DravatroSerializer<int>.Write(aOutput, m_LedOption);
            DravatroSerializer<int>.Write(aOutput, m_ReplayCountdown);

            // Other
            DravatroSerializer<int>.Write(aOutput, m_LT_Games);
            DravatroSerializer<int>.Write(aOutput, m_LT_Credits);
            DravatroSerializer<int>.Write(aOutput, m_LT_ContinuesTakenTotal);
            DravatroSerializer<int>.Write(aOutput, m_LT_Bonus);

            DravatroSerializer<int>.Write(aOutput, m_LR_Games);
            DravatroSerializer<int>.Write(aOutput, m_LR_Credits);
            DravatroSerializer<int>.Write(aOutput, m_LR_Day);
            DravatroSerializer<int>.Write(aOutput, m_LR_Month);
            DravatroSerializer<int>.Write(aOutput, m_LR_Year);

            DravatroSerializer<int>.Write(aOutput, m_LR_ContinuesTakenTotal);
            DravatroSerializer<int>.Write(aOutput, m_LT_ContinuesOfferedTotal);
            DravatroSerializer<int>.Write(aOutput, m_LR_ContinuesOfferedTotal);

            DravatroSerializer<int>.Write(aOutput, m_LT_ContinuesTakenSingle);
            DravatroSerializer<int>.Write(aOutput, m_LR_ContinuesTakenSingle);
            DravatroSerializer<int>.Write(aOutput, m_LT_ContinuesOfferedSingle);
            DravatroSerializer<int>.Write(aOutput, m_LR_ContinuesOfferedSingle);

            DravatroSerializer<int>.Write(aOutput, m_LT_ContinuesTakenMulti);
            DravatroSerializer<int>.Write(aOutput, m_LR_ContinuesTakenMulti);
            DravatroSerializer<int>.Write(aOutput, m_LT_ContinuesOfferedMulti);
            DravatroSerializer<int>.Write(aOutput, m_LR_ContinuesOfferedMulti);

            DravatroSerializer<int>.Write(aOutput, m_BossValue);
            DravatroSerializer<int>.Write(aOutput, m_Difficulty);
            DravatroSerializer<int>.Write(aOutput, m_ContinueCost);
            DravatroSerializer<int>.Write(aOutput, m_ContinueAmount);
            DravatroSerializer<List<bool>, bool> .Write(aOutput,m_GunEnable);
            DravatroSerializer<int>.Write(aOutput, m_GunFrequence);
            DravatroSerializer<int>.Write(aOutput, m_CanShareCredits);

            // Last field of the object; the outer SaveGame appends m_HardMode after it.
            DravatroSerializer<bool>.Write(aOutput, m_OverriddenMachineSettings);
        }
    }

    /// <summary>
    /// Values stored in m_PaymentType: 0 means coin credits, 1 means swipe card.
    /// </summary>
    public const int PAYMENT_TYPE_CREDITS = 0;
    public const int PAYMENT_TYPE_SWIPE_CARD = 1;

    /// <summary>
    /// Values stored in m_RedemptionUnit; ResetData picks tickets (0).
    /// </summary>
    public const int REDEMPTION_UNIT_TICKET = 0;
    public const int REDEMPTION_UNIT_COUPONS = 1;

    /// <summary>
    /// Set by the parameterless ToggleOperatorMenu when it adds the operator window and by
    /// OperatorPopup.OnClick_GunTool; cleared by OperatorPopup.Resume, which every close path calls.
    /// </summary>
    public bool m_IsOperatorActive;

    /// <summary>
    /// Added to the current rate on each jackpot win, and also the starting rate before any win.
    /// </summary>
    public const float AVERAGEGAME_WIN_INCREMENT = 0.5f;

    /// <summary>
    /// Null until LoadGame or ResetData runs; the getters below fall back to defaults while it is
    /// null, but the setters and several getters dereference it directly.
    /// </summary>
    public OperatorMenuSaveInfo m_SaveInfo;
    /// <summary>
    /// Rate recorded at the last jackpot win; CurrentDifficultyRate decays from it as losses
    /// accumulate.
    /// </summary>
    public float m_LastWinDifficultyRate = AVERAGEGAME_WIN_INCREMENT;

    /// <summary>
    /// Losses since the last win, capped at AverageGameBonus by FailJackpot and zeroed by
    /// WinJackpot.
    /// </summary>
    public int m_GamesSinceLastWin = 0;

    /// <summary>
    /// Unity's NonSerialized keeps this public field out of Unity's serialization, so it always
    /// starts false.
    /// </summary>
    [NonSerialized]
    public bool m_OnTitleScreen = false;

    /// <summary>
    /// Set only from the "gdv" value of a successful config response and sent back as "version" in
    /// the request.
    /// </summary>
    private int m_GlobalDataVersion;

    /// <summary>
    /// DateTime.MinValue makes the first throttle check in SendConfigRequest pass immediately.
    /// </summary>
    private DateTime m_LastCMSCall = DateTime.MinValue;
    /// <summary>
    /// Replaced by "minimum_fetch_delay" when a config response carries it.
    /// </summary>
    private int m_SecondsBetweenCalls = 300; // default is 5min

    /// <summary>
    /// m_GameLoaded becomes true in InitAllValue. m_CheckCMS records a CheckCMS call made before
    /// that point, so the check can run after loading.
    /// </summary>
    private bool m_GameLoaded;
    private bool m_CheckCMS;

    /// <summary>
    /// Zero after Awake, then replaced by the value stored after the save object in the stream.
    /// </summary>
    private int m_HardMode;

    /// <summary>
    /// Latched true by CheckCoins and cleared only by ClearCredits.
    /// </summary>
    private bool m_TooManyCredits;

    /// <summary>
    /// Alphabet sampled by RandomString, one uniformly chosen index per output character.
    /// </summary>
    private string characters = "0123456789abcdefghijklmnopqrstuvwxABCDEFGHIJKLMNOPQRSTUVWXYZ";

    #region Accessors

    /// <summary>
    /// Event to signal the OperatorPopup close signal 
    /// </summary>
    public event OnOperatorPopupResume m_OnOperatorPopupResume;

    /// <summary>
    /// Event to signal the OperatorPopup open signal 
    /// </summary>
    public event OnOperatorPopupStart m_OnOperatorPopupStart;
  
    /// <summary>
    /// Event to signal stats reset 
    /// </summary>
    public event OnStatsReset m_OnStatsReset;
  
    /// <summary>
    /// Event to signal credits clear
    /// </summary>
    public event OnClearCredits m_OnClearCredits;
  
    /// <summary>
    /// Forwards to the save object and does nothing before data is loaded. It does not raise
    /// m_OnStatsReset; OnResetStats does that separately.
    /// </summary>
    public void ResetStats()
    {
        if (m_SaveInfo != null)
        {
            m_SaveInfo.ResetStats();
        }
    }

    /// <summary>
    /// Counts enabled gun slots, for example [true, false, true, true] gives 3; with no data loaded
    /// it assumes all 4.
    /// </summary>
    public int TargetNumbreOfGun
    {
        get
        {
            if (m_SaveInfo != null)
            {
                int TargetGun = 0;
                for (int i = 0; i < m_SaveInfo.m_GunEnable.Count; i++)
                {
                    if (m_SaveInfo.m_GunEnable[i])
                    {
                        TargetGun++;
                    }
                }
                return TargetGun;
            }

            return 4;
        }
    }

    /// <summary>
    /// Is the data loaded?
    /// </summary>
    public bool DataIsLoaded { get { return (m_SaveInfo != null); } }

    /// <summary>
    /// Gets/Sets the credits per game
    /// </summary>
    public int CreditsPerGame
    {
        // Getters in this region share one pattern: return the saved value, or a fixed default
        // when nothing is loaded yet.
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_CreditsPerGame;
            }

            return 0;
        }

        // Setters in this region assume m_SaveInfo exists; they write straight into the save
        // object and do not trigger a save themselves.
        set
        {
            
                m_SaveInfo.m_CreditsPerGame = value;

        }
    }

    /// <summary>
    /// Gets/Sets the value for credits sharing between Coop Players
    /// </summary>
    public int CanShareCredits
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_CanShareCredits;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_CanShareCredits = value;

        }
    }

    /// <summary>
    /// Checks if credits sharing is enabled
    /// </summary>
    public bool IsCreditsSharingEnabled
    {
        get
        {
            if (m_SaveInfo != null)
            {
                // Only the value 1 counts as enabled; any other stored number reads as disabled.
                return m_SaveInfo.m_CanShareCredits == 1;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets/Sets the game audio volume
    /// </summary>
    public int GameAudioVolume
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_GameAudioVolume;
            }

            return 0;
        }

        set 
        { 
            m_SaveInfo.m_GameAudioVolume = value;
        }
    }

    /// <summary>
    /// Gets/Sets the attract audio volume 
    /// </summary>
    public int AttractAudioVolume
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_AttractAudioVolume;
            }

            return 0;
        }

        set 
        { 
            m_SaveInfo.m_AttractAudioVolume = value;  
        }
    }


    /// <summary>
    /// Gets/Sets the payment type
    /// </summary>
    public int PaymentType
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_PaymentType;
            }

            // Before loading, the reported payment type is swipe card, matching the ResetData
            // default.
            return PAYMENT_TYPE_SWIPE_CARD;
        }

        set
        {
            m_SaveInfo.m_PaymentType = value;
        }
    }

    /// <summary>
    /// Gets/Sets the difficulty
    /// </summary>
    public int Difficulty
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_Difficulty;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_Difficulty = value;
        }
    }

    /// <summary>
    /// Gets/Sets the language
    /// </summary>
    public int Language
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_Language;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_Language = value;
        }
    }

    /// <summary>
    /// Gets/Sets the redemption mode
    /// </summary>
    public int RedemptionMode
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_RedemptionMode;
            }

            // Defaults to redemption enabled before loading, so IsRedemptionMode is true then.
            return (int) DRAVATRO.RedemptionMode.ENABLED;
        }

        set
        {
            m_SaveInfo.m_RedemptionMode = value;
        }
    }

    /// <summary>
    /// Checks if is redemption mode
    /// </summary>
    public bool IsRedemptionMode()
    {
        return RedemptionMode == (int) DRAVATRO.RedemptionMode.ENABLED;
    }

    /// <summary>
    /// Gets/Sets the electronic ticket redemption type
    /// </summary>
    public int ElectronicTicket
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_ElectronicTicket;
            }

            return (int) ElectronicRedemption.PAPER_TICKET_REDEMPTION;
        }

        set
        {
            m_SaveInfo.m_ElectronicTicket = value;
        }
    }

    /// <summary>
    /// Checks if it is electronic ticket redemption
    /// </summary>
    public bool IsElectronicTicket()
    {
        // Returns true when the stored value differs from PAPER_TICKET_REDEMPTION.
        return ElectronicTicket != (int) ElectronicRedemption.PAPER_TICKET_REDEMPTION;
    }

    /// <summary>
    /// Gets/Sets the minimum tickets
    /// </summary>
    public int MinimumTicket
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_MinimumTicket;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_MinimumTicket = value;
        }
    }

    /// <summary>
    /// Gets/Sets the tickets value 
    /// </summary>
    public int TicketValue
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_TicketValue;
            }

            // The fallback is 1 rather than 0, matching the ResetData default.
            return 1;
        }

        set
        {
            m_SaveInfo.m_TicketValue = value;
        }
    }

    /// <summary>
    /// Gets/Sets the points per ticket
    /// </summary>
    public int PointPerTicket
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_PointPerTicket;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_PointPerTicket = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Jackpot ticket value 
    /// </summary>
    public int JackpotTicket
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_JackpotTicket;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_JackpotTicket = value;
        }
    }

    /// <summary>
    /// Gets/Sets wether the game is NewJersey
    /// </summary>
    public bool IsNewJersey
    {
        get
        {
            if (m_SaveInfo != null)
            {
                // Stored as an int, where 1 is true and anything else is false; the setter writes
                // 1 or 0.
                return m_SaveInfo.m_IsNewJersey == 1;
            }

            return false;
        }

        set
        {
            m_SaveInfo.m_IsNewJersey = value ? 1: 0;
        }
    }

    /// <summary>
    /// Gets/Sets the number of fixed tickets 
    /// </summary>
    public int FixedTickets
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_FixedTickets;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_FixedTickets = value;
        }
    }

    /// <summary>
    /// Are fixed tickets enabled?
    /// </summary>
    public bool FixedTicketsEnabled { get { return FixedTickets != 0; } }

    /// <summary>
    /// Gets/Sets the redemption unit (Tickets/Coupons)
    /// </summary>
    public int RedemptionUnit
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_RedemptionUnit;
            }

            return REDEMPTION_UNIT_TICKET;
        }

        set
        {
            m_SaveInfo.m_RedemptionUnit = value;
        }
    }

    /// <summary>
    /// Gets/Sets the average game bonus
    /// </summary>
    public int AverageGameBonus
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_AverageGameBonus;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_AverageGameBonus = value;
        }
    }

    /// <summary>
    /// Is the current mode credits?
    /// </summary>        
    public bool IsCreditsPaymentType
    {
        get
        {
            // Unlike the other accessors there is no null check, so this requires loaded data.
            return m_SaveInfo.m_PaymentType == PAYMENT_TYPE_CREDITS;
        }
    }
    
    /// <summary>
    /// Returns whether the machine is currently in free game mode or not
    /// </summary>
    public bool IsFreeGameMode
    {
        get
        {
            // With no data the machine counts as free play; otherwise only 0 credits per game is
            // free.
            return m_SaveInfo != null ? m_SaveInfo.m_CreditsPerGame == 0 : true;
        }
    }

    /// <summary>
    /// Returns the current difficulty rate based on how many games without wins and the time since the last win
    /// </summary>
    public float CurrentDifficultyRate
    {
        get
        {
            // The rate falls linearly to zero over AverageGameBonus losses. Example: last-win rate
            // 0.5 and bonus 150 give 0.5/150 per game, so after 30 losses the rate is 0.5 - 0.1 =
            // 0.4.
            float averageWinTiming = m_LastWinDifficultyRate / AverageGameBonus;
            float currentRate = m_LastWinDifficultyRate - (m_GamesSinceLastWin * averageWinTiming);
            // FailJackpot caps the loss count at AverageGameBonus, which puts the rate at exactly
            // 0 at the cap; the clamp keeps the result within 0 to 1.
            return Mathf.Clamp(currentRate, 0, 1.0f);
        }
    }

    /// <summary>
    /// Gets wether we have helicopters defends the tickets
    /// </summary>
    public bool TicketHelicopters
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_TicketHelicopters == 1;
            }

            return false;
        }

        set
        {
            m_SaveInfo.m_TicketHelicopters = value ? 1: 0;

        }
    }

    // V5 settings
    /// <summary>
    /// 0 = Led Machine,1 = Led ribbon,2 = cabinet 
    /// </summary>
    public int LedOption
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LedOption;
            }

            return (int) DRAVATRO.LedOption.LedOption_Classic;
        }

        set
        {
            // After storing the option, the LED manager and gameplay manager are told to apply it,
            // so a change from the menu shows at once.
            m_SaveInfo.m_LedOption = value;
            DRAVATRO.Singleton<LEDManager>.Instance.SetLEDAnimation();
            DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.PlayLEDAnimation();
        }
    }

    /// <summary>
    /// Gets/Sets Replay countdown
    /// </summary>
    public int ReplayCountdown
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_ReplayCountdown;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_ReplayCountdown = value;
        }
    }


    // Lifetime stats
    /// <summary>
    /// Gets/Sets the lifetime total number of games played
    /// </summary>
    public int LifeTimeGames
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_Games;
            }

            return 0;
        }

        // Lifetime and since-reset setters overwrite a single counter without touching its totals,
        // so direct edits can break the single-plus-multi sum kept by the mutators.
        set
        {
            m_SaveInfo.m_LT_Games = value;
        }
    }

    /// <summary>
    /// Gets/Sets the lifetime total number of credits taken
    /// </summary>
    public int LifeTimeCredits
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_Credits;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_Credits = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues taken total
    /// </summary>
    public int LifeTimeContinuesTakenTotal
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_ContinuesTakenTotal;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_ContinuesTakenTotal = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues offered total
    /// </summary>
    public int LifeTimeContinuesOfferedTotal
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_ContinuesOfferedTotal;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_ContinuesOfferedTotal = value;
        }
    }


    /// <summary>
    /// Gets/Sets the Life Time continues taken single player
    /// </summary>
    public int LifeTimeContinuesTakenSingle
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_ContinuesTakenSingle;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_ContinuesTakenSingle = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues offered single player
    /// </summary>
    public int LifeTimeContinuesOfferedSingle
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_ContinuesOfferedSingle;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_ContinuesOfferedSingle = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues taken multi player
    /// </summary>
    public int LifeTimeContinuesTakenMulti
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_ContinuesTakenMulti;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_ContinuesTakenMulti = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues offered multi player
    /// </summary>
    public int LifeTimeContinuesOfferedMulti
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_ContinuesOfferedMulti;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_ContinuesOfferedMulti = value;
        }
    }

    /// <summary>
    /// Gets/Sets the lifetime bossValue
    /// </summary>
    public int LifeTimeJackpots
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LT_Bonus;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LT_Bonus = value;
        }
    }

    // Lifetime stats since last reset 
    /// <summary>
    /// Gets/Sets the lifetime total number of games played since last reset
    /// </summary>
    public int LastResetGames
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_Games;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_Games = value;
        }
    }

    /// <summary>
    /// Gets/Sets the lifetime total number of credits  since last reset
    /// </summary>
    public int LastResetCredits
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_Credits;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_Credits = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues taken total since last reset
    /// </summary>
    public int LastResetContinuesTakenTotal
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_ContinuesTakenTotal;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_ContinuesTakenTotal = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues offered total since last reset
    /// </summary>
    public int LastResetContinuesOfferedTotal
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_ContinuesOfferedTotal;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_ContinuesOfferedTotal = value;
        }
    }


    /// <summary>
    /// Gets/Sets the Life Time continues taken single player since last reset
    /// </summary>
    public int LastResetContinuesTakenSingle
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_ContinuesTakenSingle;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_ContinuesTakenSingle = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues offered single player since last reset
    /// </summary>
    public int LastResetContinuesOfferedSingle
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_ContinuesOfferedSingle;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_ContinuesOfferedSingle = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues taken multi player  since last reset
    /// </summary>
    public int LastResetContinuesTakenMulti
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_ContinuesTakenMulti;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_ContinuesTakenMulti = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Life Time continues offered multi player since last reset
    /// </summary>
    public int LastResetContinuesOfferedMulti
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_ContinuesOfferedMulti;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_ContinuesOfferedMulti = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Year at the last reset
    /// </summary>
    public int LastResetYear
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_Year;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_Year = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Month at the last reset
    /// </summary>
    public int LastResetMonth
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_Month;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_Month = value;
        }
    }

    /// <summary>
    /// Gets/Sets the Day at the last reset
    /// </summary>
    public int LastResetDay
    {
        get
        {
            if (m_SaveInfo != null)
            {
                return m_SaveInfo.m_LR_Day;
            }

            return 0;
        }

        set
        {
            m_SaveInfo.m_LR_Day = value;
        }
    }

    /// <summary>
    /// Gets/Sets wether the world selection is enabled
    /// </summary>
    public int WorldSelection
    {
        get
        {
            // WorldSelection, IsWorldSelection, WorldSelectionTimer and StartGameFailSafeTimer
            // skip the null check and require loaded data.
            return m_SaveInfo.m_WorldSelection;
        }

        set
        {
            m_SaveInfo.m_WorldSelection = value;
        }
    }

    /// <summary>
    /// Checks if the world selection is enabled
    /// </summary>
    public bool IsWorldSelection
    {
        get
        {
            // True only for the stored value 1; ResetData stores
            // AttractWindow.WORLD_SELECT_ENABLED here.
            return m_SaveInfo.m_WorldSelection == 1;
        }
    }

    /// <summary>
    /// Gets/Sets the timer before the machine will default to the current world 
    /// </summary>
    public int WorldSelectionTimer
    {
        get
        {
            return m_SaveInfo.m_WorldTimer;
        }

        set
        {
            m_SaveInfo.m_WorldTimer = value;
        }
    }

    /// <summary>
    /// returns the start of the game failsafe timer
    /// </summary>
    public int StartGameFailSafeTimer
    {
        get
        {
            return m_SaveInfo.m_StartGameFailSafeTimer;
        }

        set
        {
            m_SaveInfo.m_StartGameFailSafeTimer = value;
        }
    }

    #endregion

    /// <summary>
    /// Returns the global data version sent from the ACP server
    /// </summary>
    public int GlobalDataVersion
    {
        // Stays 0 until a successful config response arrives.
        get { return m_GlobalDataVersion; }
    }

    /// <summary>
    /// Returns the current hardmode set by the ACP server
    /// </summary>
    public int HardMode
    {
        get { return m_HardMode; }
    }

    /// <summary>
    /// Returns true if too many credits are put in
    /// </summary>
    public bool TooManyCredits
    {
        get { return m_TooManyCredits; }
    }

    public override void Awake()
    {
        // The base Awake runs first for the singleton setup before local flags are initialised.
        base.Awake();

        m_GameLoaded = false;
        m_CheckCMS = false;

        // Zero until LoadGame reads the persisted value.
        m_HardMode = 0;
    }

    private void Start()
    {
        // Registers load, save and reset callbacks under the type name as the key, so the key
        // changes if the class is renamed.
        Singleton<SaveGameManager>.Instance.Register(this.GetType().ToString(),
            new DRAVATRO.SaveGame.RegisteredGameData.Load(LoadGame),
            new DRAVATRO.SaveGame.RegisteredGameData.Save(SaveGame), new DRAVATRO.SaveGame.RegisteredGameData.Reset(ResetData));

        // The cabinet operator button reaches ToggleOperatorMenu through OnKeyEvent.
        DRAVATRO.Singleton<KaboomManager>.Instance.RegisterOnKeyboardEventCallback(OnKeyEvent);

        // Validate that we don't have too old settings that needs to be overridden
        if (!m_SaveInfo.m_OverriddenMachineSettings)
        {
            // Reads m_SaveInfo directly, so LoadGame or ResetData must have filled it by now. If
            // it came from ResetData the flag is still false, so the override also runs and
            // replaces PointPerTicket 70000 with 65000.
            OverrideMachineSettings();
        }
    }

    #region Events

    /// <summary>
    /// This is called once a frame 
    /// </summary>
    private void Update()
    {
        // Keyboard O duplicates the cabinet operator button for testing without cabinet hardware.
        if (Input.GetKeyDown(KeyCode.O))
        {
            // Ignored while the gameplay manager reports loading, the same guard OnKeyEvent uses.
            if (!DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.Loading)
            {
                ToggleOperatorMenu();
            }
        }
    }

    /// <summary>
    /// This is called when this component is being destroyed
    /// </summary>
    public override void OnDestroy()
    {
        // Calling the base.OnDestroy is to do the singleton clean up
        base.OnDestroy();

        // Only unregisters while the KaboomManager singleton still exists, since it may be torn
        // down first at shutdown.
        if(DRAVATRO.Singleton<KaboomManager>.Exists())
            DRAVATRO.Singleton<KaboomManager>.Instance.UnregisterOnKeyboardEventCallback(OnKeyEvent);  
    }

    /// <summary>
    /// Builds the string by repeated concatenation, which creates a new string each step; it is
    /// called once per reset, with 8500 characters.
    /// </summary>
    private string RandomString(int size)
    {
        string s = string.Empty;

        for (int i = 0; i < size; i++)
        {
            // The int overload of Random.Range excludes the maximum, so pos always indexes inside
            // characters.
            int pos = UnityEngine.Random.Range(0, characters.Length);
            s += characters[pos];
        }

        return s;
    }

    #endregion

    #region OperatorMenu Public functions
    /// <summary>
    /// This method is used to toggle the operator menu, it should only be call from the in game scene
    /// </summary>
    public void ToggleOperatorMenu()
    {
        // If we have an error and it's not a fatal error 
        if (DRAVATRO.Singleton<ArcadeManager>.Instance.FeederHasError())
        {
            // A fatal error leaves everything as is; in every feeder-error case the method returns
            // without opening or closing the operator menu.
            if (DRAVATRO.Singleton<ArcadeManager>.Instance.ArcadeError != ArcadeManager.ErrorType.FatalError)
            {
                ErrorPopup iErrorPopup = DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.GetWindow(WindowID.ID.ErrorPopup) as ErrorPopup;
                if (iErrorPopup != null)
                {
                    // An out-of-tickets error closes through the feeder path with true; other
                    // non-fatal errors just close the popup.
                    if (DRAVATRO.Singleton<ArcadeManager>.Instance.ArcadeError == ArcadeManager.ErrorType.OutOfTickets)
                    {
                        DRAVATRO.Singleton<ArcadeManager>.Instance.CloseFeederError(true);
                    }
                    else
                    {
                        DRAVATRO.Singleton<ArcadeManager>.Instance.CloseErrorPopup();
                    }
                }
                else
                {
                    // With no error window shown, the close handler runs directly so the error
                    // state is still cleared.
                    DRAVATRO.Singleton<ArcadeManager>.Instance.OnErrorPopupClose();
                }
            }

            return;
        }

        WindowID.ID iWindow = WindowID.ID.OperatorPopup;

        // The menu only toggles in attract mode while no player is ready, or while the demo is
        // loaded; otherwise the call does nothing.
        if (DRAVATRO.Singleton<ArcadeManager>.Instance.m_InAttractMode)
        {
            if (!DRAVATRO.Singleton<ArcadeManager>.Instance.IsAnyPlayerReady() || DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.DemoModeloaded)
            {
                // The flag changes only when a popup is actually resumed or a window is added, so
                // it follows what this method did.
                if (m_IsOperatorActive) /* if already open, close it */
                {
                    OperatorPopup iPopup = DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.GetWindow(iWindow) as OperatorPopup;

                    if (iPopup != null)
                    {
                        iPopup.Resume();
                        m_IsOperatorActive = false;
                    }
                }
                else /* if the operator window doesn't exist, open it */
                {
                    // A null argument is passed to AddWindow along with the window id.
                    DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.AddWindow(iWindow, null);
                    m_IsOperatorActive = true;
                }
            }
        }
    }

    /// <summary>
    /// This method is used to toggle the operator menu, it should only be call from the in game scene
    /// </summary>
    public void ToggleOperatorMenu(bool i_ManualToggle)
    {
        // Only closes, never opens; the popup's Resume clears m_IsOperatorActive. The save object's
        // AddCredits calls it with false so that inserting credits in attract mode dismisses the
        // menu.
        WindowID.ID iWindow = WindowID.ID.OperatorPopup;


        // if we are in the attract sequence or if we press O from outside the game 
        if (DRAVATRO.Singleton<ArcadeManager>.Instance.m_InAttractMode && !i_ManualToggle)
        {
            //close current popup 
            OperatorPopup iPopup = DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.GetWindow(iWindow) as OperatorPopup;

            if (iPopup != null)
            {
                iPopup.Resume();
            }
        }
    }

    /// <summary>
    /// delegate call back from the operator menu 
    /// </summary>
    public void OnOperatorPopupClose()
    {
        // The null check is needed because a delegate field with no subscribers is null; the other
        // raisers below use the same check.
        if (m_OnOperatorPopupResume != null)
        {
            m_OnOperatorPopupResume();
        }
    }

    /// <summary>
    /// register an event 
    /// </summary>
    public void RegisterOperatorPopupClose(OnOperatorPopupResume i_Callback)
    {
        // Subscribers added with += must be removed with the same delegate via -=, or they stay
        // referenced by this singleton.
        m_OnOperatorPopupResume += i_Callback;
    }

    /// <summary>
    /// unregister an event 
    /// </summary>
    public void UnregisterOperatorPopupClose(OnOperatorPopupResume i_Callback)
    {
        m_OnOperatorPopupResume -= i_Callback;
    }

    /// <summary>
    /// call back from the operator menu 
    /// </summary>
    public void OnOperatorPopupOpen()
    {
        if (m_OnOperatorPopupStart != null)
        {
            m_OnOperatorPopupStart();
        }
    }

    /// <summary>
    /// register an event 
    /// </summary>
    public void RegisterOperatorPopupOpen(OnOperatorPopupStart i_Callback)
    {
        m_OnOperatorPopupStart += i_Callback;
    }

    /// <summary>
    /// unregister an event 
    /// </summary>
    public void UnregisterOperatorPopupOpen(OnOperatorPopupStart i_Callback)
    {
        m_OnOperatorPopupStart -= i_Callback;
    }


    /// <summary>
    /// Only notifies listeners; resetting the counters is a separate call to ResetStats.
    /// </summary>
    public void OnResetStats()
    {
        if (m_OnStatsReset != null)
        {
            m_OnStatsReset();
        }
    }

    public void RegisterStatsReset(OnStatsReset i_Callback)
    {
        m_OnStatsReset += i_Callback;
    }

    public void UnregisterStatsReset(OnStatsReset i_Callback)
    {
        m_OnStatsReset -= i_Callback;
    }


    public void OnCreditsCleared()
    {
        if (m_OnClearCredits != null)
        {
            m_OnClearCredits();
        }
    }

    /// <summary>
    /// register an event 
    /// </summary>
    public void RegisterClearCredits(OnClearCredits i_Callback)
    {
        m_OnClearCredits += i_Callback;
    }

    /// <summary>
    /// unregister an event 
    /// </summary>
    public void UnregisterClearCredits(OnClearCredits i_Callback)
    {
        m_OnClearCredits -= i_Callback;
    }


    #endregion 

    #region Saving/loading functions

    /// <summary>
    /// Resets the data
    /// </summary>
    public void ResetData()
    {
        // Builds a fresh object whose default constructor sets guns and dictionaries, then fills
        // every other setting and counter with defaults.
        m_SaveInfo = new OperatorMenuSaveInfo();
        m_SaveInfo.ResetData();

        // Generated only on reset; a loaded save keeps the string it already stored.
        m_SaveInfo.m_HugeStringToSave = RandomString(8500);
      
        // Init local variables
        InitAllValue();
    }

    /// <summary>
    /// Saves the game
    /// </summary>
    public void SaveGame(System.IO.BinaryWriter ao_OutputStream)
    {
        // Save and load must use the same order: the save object first, then m_HardMode.
        DravatroSerializerClass<OperatorMenuSaveInfo>.Write(ao_OutputStream, m_SaveInfo);
        DravatroSerializer<int>.Write(ao_OutputStream, m_HardMode);
    }

    /// <summary>
    /// Loads the game
    /// </summary>
    public void LoadGame(System.IO.BinaryReader ao_InputStream)
    {
        // The serializer supplies a new object through out, replacing any previous m_SaveInfo
        // reference.
        DravatroSerializerClass<OperatorMenuSaveInfo>.Read(ao_InputStream, out m_SaveInfo);
        DravatroSerializer<int>.Read(ao_InputStream, ref m_HardMode);

        // Init local variables
        InitAllValue();
    }

    /// <summary>
    /// Init all value from the loaded operator menu
    /// </summary>
    public void InitAllValue()
    {
        // Both LoadGame and ResetData end here, so m_GameLoaded becomes true whichever path filled
        // the data.
        m_GameLoaded = true;

        // Runs a CMS check that was requested before loading, but only with network access;
        // without it the pending request is dropped rather than retried.
        if (m_CheckCMS)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                SendConfigRequest();
            }
            else
            {
                // Do not check the cms
                m_CheckCMS = false;
            }
        }
    }

    /// <summary>
    /// Check the cms
    /// </summary>
    public void CheckCMS()
    {
        // Before data is loaded the request is only remembered; InitAllValue runs it once loading
        // finishes.
        if (m_GameLoaded)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                SendConfigRequest();
            }
        }
        else
        {
            m_CheckCMS = true;
        }
    }

    private void SendConfigRequest()
    {
        // Throttles requests. Only when more than m_SecondsBetweenCalls seconds have passed since
        // the last accepted call does the method do anything, and the timestamp is updated first,
        // so repeated calls within the window do nothing.
        if ((DateTime.Now.Subtract(m_LastCMSCall).TotalSeconds > m_SecondsBetweenCalls))
        {
            m_LastCMSCall = DateTime.Now;

            Dictionary<string, object> adminParams = new Dictionary<string, object>();

            Dictionary<string, object> request = new Dictionary<string, object>();
            // The request carries the last known global data version and an empty parameter
            // dictionary.
            request.Add("version", m_GlobalDataVersion);
            request.Add("admin_params", adminParams);
        }
    }

    private void Callback_GetConfig(int i_Result, object i_Data)
    {
        // On success the payload must be a string-keyed dictionary that contains "gdv", because
        // the Dictionary indexer throws when a key is missing.
        if (i_Result == ServerRequestManager.SUCCESS)
        {
            Dictionary<string, object> responseData = (Dictionary<string, object>) i_Data;

            m_GlobalDataVersion = responseData["gdv"].ResultToInt();

            // The fetch delay is optional inside "config"; data is saved only when a "config"
            // section arrived.
            if (responseData.ContainsKey("config"))
            {
                Dictionary<string, object> configData = (Dictionary<string, object>) responseData["config"];

                if (configData.ContainsKey("minimum_fetch_delay"))
                {
                    m_SecondsBetweenCalls = configData["minimum_fetch_delay"].ResultToInt();
                }

                // Save
                SaveGameManager.Instance.SaveAllData();
            }
        }
        else
        {
            // On failure the stored version and delay keep their previous values.
            Debug.Log("-- ERROR: GetConfig failed");
        }
    }


    private void GetOfflineConfig()
    {
        
    }

    /// <summary>
    /// Changes the audio volume according to if the attract is playing or not
    /// </summary>
    public void ChangeAudioVolume()
    {
        if (m_SaveInfo != null)
        {
            // Picks the attract or game volume depending on attract mode and converts it to
            // decibels with 20 as the reference. Example: 20 gives 0 dB, 10 gives about -6 dB, and
            // 40 gives about +6 dB, which the clamp cuts to 0.
            float fVolume = Mathf.Log10(((DRAVATRO.Singleton<ArcadeManager>.Instance.m_InAttractMode) ? m_SaveInfo.m_AttractAudioVolume : m_SaveInfo.m_GameAudioVolume) / 20f) * 20f;

            // A volume of 0 makes Log10 return negative infinity, which the clamp turns into -80
            // dB.
            fVolume = Mathf.Clamp(fVolume, -80, 0);

            // SubMasterVolume follows the attract or game setting, while ExceptionVolume below
            // always uses the game volume, whatever the mode.
            AudioManager.Instance.m_MainMixer.SetFloat("SubMasterVolume", fVolume);

            fVolume = Mathf.Log10(m_SaveInfo.m_GameAudioVolume / 20f) * 20f; // Should be Game related audio, but the key doesn't exist
            fVolume = Mathf.Clamp(fVolume, -80, 0);

            AudioManager.Instance.m_MainMixer.SetFloat("ExceptionVolume", fVolume);
        }
    }

    #endregion

    #region Attract functions
    /// <summary>
    /// Checks for change the attract window
    /// </summary>
    public void CheckChangeAttractWindow()
    {
    }
    #endregion

    #region Ticket/Credit Validation
    /// <summary>
    /// The four counts passed in are ignored; CheckCoins reads fresh counts from the KaboomManager.
    /// </summary>
    public void OnCoinEvent(ushort aUn16CoinCount1, ushort aUn16CoinCount2,
                                   ushort aUn16CoinCount3, ushort aUn16CoinCount4)
    {
        CheckCoins();
    }

    /// <summary>
    /// Only the operator button is handled; other buttons fall through the switch with no effect.
    /// </summary>
    private void OnKeyEvent(KaboomButton.Button aun16Button)
    {
        switch (aun16Button)
        {
            case KaboomButton.Button.BUTTON_OPERATOR_PRESS:
                {
                    if (!DRAVATRO.Singleton<ArcadeGameplayManager>.Instance.Loading)
                    {
                        ToggleOperatorMenu();
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Sums the four coin counters reported by the KaboomManager and latches TooManyCredits when
    /// the total reaches 40.
    /// </summary>
    public void CheckCoins()
    {
        ushort CoinButtonCount1 = 0;
        ushort CoinButtonCount2 = 0;
        ushort CoinButtonCount3 = 0;
        ushort CoinButtonCount4 = 0;

        DRAVATRO.Singleton<KaboomManager>.Instance.GetCoinCount(ref CoinButtonCount1,
                                                           ref CoinButtonCount2, ref CoinButtonCount3,
                                                           ref CoinButtonCount4);

        // The ushort values are promoted to int before adding, so the sum cannot wrap.
        int TotalCoinNumber = CoinButtonCount1 + CoinButtonCount2 + CoinButtonCount3 + CoinButtonCount4;

        // Example: counts 10, 10, 10 and 10 total 40 and set the flag; 39 leaves it alone. The
        // flag is never cleared here.
        if (TotalCoinNumber >= 40)
        {
            m_TooManyCredits = true;
        }
    }

    /// <summary>
    /// Clears the latch before toggling; if a feeder error is active, the toggle handles that error
    /// instead of the menu.
    /// </summary>
    public void ClearCredits()
    {
        m_TooManyCredits = false;
        
        //this will close the operator window
        ToggleOperatorMenu();
    }

    #endregion

    /// <summary>
    /// Overrides the cashless machine settings to default settings (should only been done once)
    /// </summary>
    private void OverrideMachineSettings()
    {
        // The flag is set first, so the override is not repeated once this object is saved.
        m_SaveInfo.m_OverriddenMachineSettings = true;

        m_SaveInfo.m_CreditsPerGame = 1;
        m_SaveInfo.m_PaymentType = PAYMENT_TYPE_SWIPE_CARD;

        m_SaveInfo.m_RedemptionMode = (int) DRAVATRO.RedemptionMode.ENABLED;
        m_SaveInfo.m_MinimumTicket = 0;
        // Differs from the ResetData value of 70000, so the points per ticket depend on whether
        // this override has run.
        m_SaveInfo.m_PointPerTicket = 65000;
        m_SaveInfo.m_JackpotTicket = 1000;
        m_SaveInfo.m_IsNewJersey = 0;
        m_SaveInfo.m_FixedTickets = 0;
        m_SaveInfo.m_AverageGameBonus = 150;
    }

    /// <summary>
    /// Tells the game a game has started/ended
    /// </summary>
    public void AddGame()
    {
        // Counts a game in both the lifetime and since-reset totals, and does nothing before data
        // is loaded.
        if (m_SaveInfo != null)
        {
            m_SaveInfo.AddGame();
        }
    }


    /// <summary>
    /// Called when the player wins the game
    /// </summary>
    public void WinJackpot()
    {
        // The new base rate is the decayed current rate plus 0.5, capped at 1. Example: 0.4
        // becomes 0.9, after which each loss removes 0.9/AverageGameBonus.
        m_LastWinDifficultyRate = Mathf.Min(CurrentDifficultyRate + AVERAGEGAME_WIN_INCREMENT, 1f);
        m_GamesSinceLastWin = 0;
    }

    /// <summary>
    /// Called when the player loses the game
    /// </summary>
    public void FailJackpot()
    {
        // Capped at AverageGameBonus, so the loss count cannot grow past the point where
        // CurrentDifficultyRate reaches 0.
        m_GamesSinceLastWin = System.Math.Min(m_GamesSinceLastWin + 1, AverageGameBonus);
    }


    /// <summary>
    /// Tells the game a continue has been taken
    /// </summary>
    public void AddContinueTaken(bool i_SinglePlayer)
    {
        // A false argument counts the continue as multi-player; either way the taken total is
        // bumped too.
        if (m_SaveInfo != null)
        {
            if (!i_SinglePlayer)
            {
                m_SaveInfo.AddContinuesTakenMulti();
            }
            else
            {
                m_SaveInfo.AddContinuesTakenSingle();
            }
        }
    }

    /// <summary>
    /// Tells the game a continue has been offered
    /// </summary>
    public void AddContinueOffered(bool i_SinglePlayer)
    {
        // A false argument counts the offer as multi-player, and the offered total rises with it.
        if (m_SaveInfo != null)
        {
            if (!i_SinglePlayer)
            {
                m_SaveInfo.AddContinuesOfferedMulti();
            }
            else
            {
                m_SaveInfo.AddContinuesOfferedSingle();
            }
        }
    }

    /// <summary>
    /// Tell the game to add coins taken
    /// </summary>
    public void AddCredits(int i_Amount)
    {
        // Before data is loaded the amount is dropped and the operator menu is not touched.
        if (m_SaveInfo != null)
        {
            m_SaveInfo.AddCredits(i_Amount);
        }
    }
}
