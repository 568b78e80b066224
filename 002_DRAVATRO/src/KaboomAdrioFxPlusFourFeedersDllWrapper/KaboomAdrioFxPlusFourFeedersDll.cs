/*
 * Declares the managed binding to a native I/O board library. It holds structs whose sequential
 * layout and byte sizes mirror the library's data, classes that pack booleans into 16-bit flag
 * words or unpack such words into readonly booleans, Cdecl delegate types for five event
 * callbacks, and the imported entry points. InitLib takes a serial port number plus the callbacks,
 * and CloseLib ends the session. Getters fill structs passed by ref, which the static get_ helpers
 * pre-zero, and the _unmarshal classes decode the results. Setters and resets take structs by
 * value, built by the _marshal classes.
 */
using System;
using System.Runtime.InteropServices;

namespace KaboomAdrioFxPlusFourFeedersDllWrapper
{

    /// <summary>
    /// All types are nested here, so callers name them through this class, for example
    /// KaboomAdrioFxPlusFourFeedersDll.AdrioKeypadTy. With no access modifier the class itself is
    /// internal to its assembly.
    /// </summary>
    class KaboomAdrioFxPlusFourFeedersDll
    {

        /// <summary>
        /// Every imported function except GetInvalidTargetVersion and CloseLib returns this code,
        /// marshaled as a single byte because of the byte base type. NO_ERROR is 0, so a success
        /// check compares against NO_ERROR. COUNT equals 5, the number of codes declared before it.
        /// </summary>
        public enum KABOOM_DLL_ERROR : byte
        {
            NO_ERROR,
            SERIAL_COMMUNICATION_INITIALIZATION_ERROR,
            SERIAL_COMMUNICATION_NOT_INITIALIZED,
            SERIAL_COMMUNICATION_ERROR,
            DLL_IO_CARD_INCOMPATIBILITY,
            COUNT
        };
        /// <summary>
        /// Values start at 0 and count up in declaration order: NONE is 0, SPINNING is 1 and
        /// RPM_SPIN is 2.
        /// </summary>
        public enum SpinnerStatus
        {
            NONE,
            SPINNING,
            RPM_SPIN,
        }

        /// <summary>
        /// No file extension is given, so the runtime's library search adds the platform's usual
        /// extension when it resolves the DllImport entries below.
        /// </summary>
        public const string DLL_PATH = "KaboomAdrioFxPlusFourFeeders64";

        [StructLayout(LayoutKind.Sequential, Size = 4, CharSet = CharSet.Unicode)]
        public struct AdrioTargetVersionTy
        {
            /// <summary>
            /// Version and revision are 16-bit each, so the struct is exactly 4 bytes, which
            /// matches Size = 4. Sequential layout keeps version first and revision second, as the
            /// native side writes them.
            /// </summary>
            public UInt16 un16CtrlVersion;
            public UInt16 un16CtrlRevision;
        }

        public class AdrioTargetVersionTy_marshal
        {
            public AdrioTargetVersionTy_marshal()
            {
            }

            /// <summary>
            /// C# requires a ref argument to be definitely assigned, so this returns an all-zero
            /// struct to pass to GetTargetVersion or GetInvalidTargetVersion. The constructor is
            /// empty and this method is static, so no instance is ever needed.
            /// </summary>
            public static AdrioTargetVersionTy get_AdrioTargetVersionTy()
            {
                AdrioTargetVersionTy tmp;

                tmp.un16CtrlVersion = 0;
                tmp.un16CtrlRevision = 0;

                return tmp;
            }
        }

        //Size=4 as sizeof(AdrioTicketToFeedTy) & sizeof(AdrioTicketFeederEvtTy)
        [StructLayout(LayoutKind.Sequential, Size = 4, CharSet = CharSet.Unicode)]
        public struct AdrioTicketToFeedTy
        {
            /// <summary>
            /// The feeder id selects which feeder the count refers to.
            /// SetTicketFeederCountToFeedAdrio5 takes this struct by value.
            /// GetTicketFeederCountToFeedAdrio5 takes the id as its own argument and fills this
            /// struct through ref.
            /// </summary>
            public UInt16 un16FeederId;
            public UInt16 un16Cnt;
        }

        public class AdrioTicketToFeedTy_marshal
        {
            public AdrioTicketToFeedTy_marshal()
            {
            }

            /// <summary>
            /// Returns a zeroed struct so it can be passed by ref to
            /// GetTicketFeederCountToFeedAdrio5.
            /// </summary>
            public static AdrioTicketToFeedTy get_AdrioTicketToFeedTy()
            {
                AdrioTicketToFeedTy tmp;
                tmp.un16FeederId = 0;
                tmp.un16Cnt = 0;
                return tmp;
            }
        }

        [StructLayout(LayoutKind.Sequential, Size = 10, CharSet = CharSet.Unicode)]
        public struct AdrioFeededTicketTy
        {
            /// <summary>
            /// Five 16-bit fields give 10 bytes, matching Size = 10. The four counters come first
            /// and the empty-flag word last, the order GetTicketFeederCountAdrio5 fills.
            /// </summary>
            public UInt16 un16Cnt1;
            public UInt16 un16Cnt2;
            public UInt16 un16Cnt3;
            public UInt16 un16Cnt4;
            /// <summary>
            /// Bits 0 to 3 each report one feeder as empty. They are decoded by
            /// AdrioFeededTicketTy_unmarshal.
            /// </summary>
            public UInt16 un16AllFeederEmpty;
        }

        /// <summary>
        /// Turns a filled AdrioFeededTicketTy into plain readonly fields. The counters are copied
        /// as they are, and the four empty flags become booleans.
        /// </summary>
        public class AdrioFeededTicketTy_unmarshal
        {
            /// <summary>
            /// One bit per feeder: feeder 1 is bit 0 (1), feeder 2 is bit 1 (2), feeder 3 is bit 2
            /// (4) and feeder 4 is bit 3 (8).
            /// </summary>
            public const UInt16 EmptyFeeder1Flag = 1;
            public const UInt16 EmptyFeeder2Flag = 2;
            public const UInt16 EmptyFeeder3Flag = 4;
            public const UInt16 EmptyFeeder4Flag = 8;

            private UInt16 un16AllFeederEmpty;
            public readonly bool EmptyFeeder1, EmptyFeeder2, EmptyFeeder3, EmptyFeeder4;
            public readonly UInt16 un16Cnt1, un16Cnt2, un16Cnt3, un16Cnt4;

            /// <summary>
            /// The flag word must be stored before the test_flag calls, because test_flag reads the
            /// field and not the argument. Example: un16AllFeederEmpty = 0x0A (8 + 2) sets
            /// EmptyFeeder2 and EmptyFeeder4 to true and leaves feeders 1 and 3 false.
            /// </summary>
            public AdrioFeededTicketTy_unmarshal(AdrioFeededTicketTy FeededTicket)
            {
                un16AllFeederEmpty = FeededTicket.un16AllFeederEmpty;

                un16Cnt1 = FeededTicket.un16Cnt1;
                un16Cnt2 = FeededTicket.un16Cnt2;
                un16Cnt3 = FeededTicket.un16Cnt3;
                un16Cnt4 = FeededTicket.un16Cnt4;

                EmptyFeeder1 = test_flag(EmptyFeeder1Flag);
                EmptyFeeder2 = test_flag(EmptyFeeder2Flag);
                EmptyFeeder3 = test_flag(EmptyFeeder3Flag);
                EmptyFeeder4 = test_flag(EmptyFeeder4Flag);
            }

            /// <summary>
            /// True only when every bit of flag is set in the stored word. For the single-bit flags
            /// used here, that is the same as testing that bit: 0x0A &amp; 2 gives 2, which equals
            /// 2, so the result is true.
            /// </summary>
            private bool test_flag(UInt16 flag) => (un16AllFeederEmpty & flag) == flag;

        }

        public class AdrioFeededTicketTy_marshal
        {
            public AdrioFeededTicketTy_marshal()
            {
            }

            /// <summary>
            /// Returns an all-zero struct so it can be passed by ref to GetTicketFeederCountAdrio5.
            /// </summary>
            public static AdrioFeededTicketTy getAdrioFeededTicketTy()
            {
                AdrioFeededTicketTy cnts;
                cnts.un16Cnt1 = 0;
                cnts.un16Cnt2 = 0;
                cnts.un16Cnt3 = 0;
                cnts.un16Cnt4 = 0;
                cnts.un16AllFeederEmpty = 0x0;
                return cnts;
            }
        }


        /// <summary>
        /// Collects which feeders to reset as four booleans and packs them into the 2-byte
        /// AdrioRstTicketFeederCntTy that ResetTicketFeederAdrio5 takes. A new instance selects no
        /// feeder.
        /// </summary>
        public class AdrioRstTicketFeederCntTy_marshal
        {
            //don't put const value in typedef struct that C# will export
            public const UInt16 TckFeeder1Flag = 1;
            public const UInt16 TckFeeder2Flag = 2;
            public const UInt16 TckFeeder3Flag = 4;
            public const UInt16 TckFeeder4Flag = 8;

            //This time, we can't use StructLayout attribute here to fill automatically the structure
            public AdrioRstTicketFeederCntTy_marshal()
            {
                TicketFeeder1 = false;
                TicketFeeder2 = false;
                TicketFeeder3 = false;
                TicketFeeder4 = false;
            }

            public bool TicketFeeder1 { get; set; }
            public bool TicketFeeder2 { get; set; }
            public bool TicketFeeder3 { get; set; }
            public bool TicketFeeder4 { get; set; }
            
            /// <summary>
            /// Each flag is a distinct bit added at most once, so the sum equals a bitwise OR.
            /// Example: TicketFeeder1 and TicketFeeder3 set give 1 + 4 = 5. All four give 15, well
            /// within 16 bits, so the additions never overflow.
            /// </summary>
            public AdrioRstTicketFeederCntTy get_AdrioRstTicketFeederCntTy()
            {
                AdrioRstTicketFeederCntTy tmp;
                tmp.un16AllFeeder = 0;
                if (TicketFeeder1) tmp.un16AllFeeder += TckFeeder1Flag;
                if (TicketFeeder2) tmp.un16AllFeeder += TckFeeder2Flag;
                if (TicketFeeder3) tmp.un16AllFeeder += TckFeeder3Flag;
                if (TicketFeeder4) tmp.un16AllFeeder += TckFeeder4Flag;
                return tmp;
            }
        }

        [StructLayout(LayoutKind.Sequential, Size = 18, CharSet = CharSet.Unicode)]
        public struct AdrioPlayerButtonInfoTy
        {
            /// <summary>
            /// Nine 16-bit fields make 18 bytes, matching Size = 18. The flag word comes first,
            /// then two counters per player in player order, as GetPlayerButtonStatus fills them.
            /// </summary>
            public UInt16 un16AllFlags;
            public UInt16 un16Player1Cnt1;
            public UInt16 un16Player1Cnt2;
            public UInt16 un16Player2Cnt1;
            public UInt16 un16Player2Cnt2;
            public UInt16 un16Player3Cnt1;
            public UInt16 un16Player3Cnt2;
            public UInt16 un16Player4Cnt1;
            public UInt16 un16Player4Cnt2;
        }

        public class AdrioPlayerButtonInfoTy_marshal
        {
            public AdrioPlayerButtonInfoTy_marshal()
            {
            }

            /// <summary>
            /// Returns an all-zero struct so it can be passed by ref to GetPlayerButtonStatus.
            /// </summary>
            public static AdrioPlayerButtonInfoTy get_AdrioPlayerButtonInfoTy()
            {
                AdrioPlayerButtonInfoTy tmp;
                tmp.un16AllFlags = 0;
                tmp.un16Player1Cnt1 = 0;
                tmp.un16Player1Cnt2 = 0;
                tmp.un16Player2Cnt1 = 0;
                tmp.un16Player2Cnt2 = 0;
                tmp.un16Player3Cnt1 = 0;
                tmp.un16Player3Cnt2 = 0;
                tmp.un16Player4Cnt1 = 0;
                tmp.un16Player4Cnt2 = 0;
                return tmp;
            }
        }

        /// <summary>
        /// Decodes un16AllFlags from AdrioPlayerButtonInfoTy into per-player direction booleans and
        /// light booleans. The eight counters of that struct are not copied here.
        /// </summary>
        public class AdrioPlayerButtonInfoTy_unmarshal
        {
            /// <summary>
            /// Each player takes four consecutive bits in the order down, up, left, right: player 1
            /// uses bits 0 to 3, player 2 bits 4 to 7, and player 3 bits 8 to 11.
            /// </summary>
            public const UInt16 Player1ButtonDownFlag = 1;
            public const UInt16 Player1ButtonUpFlag = 2;
            public const UInt16 Player1ButtonLeftFlag = 4;
            public const UInt16 Player1ButtonRightFlag = 8;

            public const UInt16 Player2ButtonDownFlag = 16;
            public const UInt16 Player2ButtonUpFlag = 32;
            public const UInt16 Player2ButtonLeftFlag = 64;
            public const UInt16 Player2ButtonRightFlag = 128;

            public const UInt16 Player3ButtonDownFlag = 256;
            public const UInt16 Player3ButtonUpFlag = 512;
            public const UInt16 Player3ButtonLeftFlag = 1024;
            public const UInt16 Player3ButtonRightFlag = 2048;

            /// <summary>
            /// The light states sit in the top four bits: 4 * 1024 = 4096 is bit 12, and the others
            /// follow up to 32 * 1024 = 32768, which is bit 15.
            /// </summary>
            public const UInt16 Player1LightFlag = 4 * 1024;
            public const UInt16 Player2LightFlag = 8 * 1024;
            public const UInt16 Player3LightFlag = 16 * 1024;
            public const UInt16 Player4LightFlag = 32 * 1024;

            private UInt16 un16AllFlags;
            public readonly bool Player1ButtonUp, Player1ButtonDown, Player1ButtonRight, Player1ButtonLeft;
            public readonly bool Player2ButtonUp, Player2ButtonDown, Player2ButtonRight, Player2ButtonLeft;
            public readonly bool Player3ButtonUp, Player3ButtonDown, Player3ButtonRight, Player3ButtonLeft;
            public readonly bool Player1Light, Player2Light, Player3Light, Player4Light;
            /// <summary>
            /// Example: un16AllFlags = 0x1021 = 4096 + 32 + 1. That sets Player1ButtonDown (1),
            /// Player2ButtonUp (32) and Player1Light (4096), and every other field is false.
            /// </summary>
            public AdrioPlayerButtonInfoTy_unmarshal(AdrioPlayerButtonInfoTy playerButtonInfo)
            {
                un16AllFlags = playerButtonInfo.un16AllFlags;

                Player1ButtonUp = test_flag(Player1ButtonUpFlag);
                Player1ButtonDown = test_flag(Player1ButtonDownFlag);
                Player1ButtonRight = test_flag(Player1ButtonRightFlag);
                Player1ButtonLeft = test_flag(Player1ButtonLeftFlag);

                Player2ButtonUp = test_flag(Player2ButtonUpFlag);
                Player2ButtonDown= test_flag(Player2ButtonDownFlag);
                Player2ButtonRight= test_flag(Player2ButtonRightFlag);
                Player2ButtonLeft= test_flag(Player2ButtonLeftFlag);

                Player3ButtonUp = test_flag(Player3ButtonUpFlag);
                Player3ButtonDown= test_flag(Player3ButtonDownFlag);
                Player3ButtonRight= test_flag(Player3ButtonRightFlag);
                Player3ButtonLeft= test_flag(Player3ButtonLeftFlag);

                Player1Light = test_flag(Player1LightFlag);
                Player2Light= test_flag(Player2LightFlag);
                Player3Light = test_flag(Player3LightFlag);
                Player4Light = test_flag(Player4LightFlag);
            }

            /// <summary>
            /// Tests the stored word. The result is true only when all bits of flag are present.
            /// </summary>
            private bool test_flag(UInt16 flag) => (un16AllFlags & flag) == flag;
        }

        /// <summary>
        /// Packs two buttons per player into the word of AdrioPlayerButtonTy, which
        /// ResetPlayerButtonCount takes. The same bit layout describes the struct the player-button
        /// callback receives.
        /// </summary>
        public class AdrioPlayerButtonTy_marshal
        {
            //don't put const value in typedef struct that C# will export
            public const UInt16 Player1Button1Flag = 1;
            public const UInt16 Player1Button2Flag = 2;
            public const UInt16 Player2Button1Flag = 4;
            public const UInt16 Player2Button2Flag = 8;
            public const UInt16 Player3Button1Flag = 16;
            public const UInt16 Player3Button2Flag = 32;
            public const UInt16 Player4Button1Flag = 64;
            public const UInt16 Player4Button2Flag = 128;


            //This time, we can't use StructLayout attribute here to fill automatically the structure
            public AdrioPlayerButtonTy_marshal()
            {
                Player1Button1 = false;
                Player1Button2 = false;
                Player2Button1 = false;
                Player2Button2 = false;
                Player3Button1 = false;
                Player3Button2 = false;
                Player4Button1 = false;
                Player4Button2 = false;
            }

            public bool Player1Button1 { get; set; }
            public bool Player1Button2 { get; set; }
            public bool Player2Button1 { get; set; }
            public bool Player2Button2 { get; set; }
            public bool Player3Button1 { get; set; }
            public bool Player3Button2 { get; set; }
            public bool Player4Button1 { get; set; }
            public bool Player4Button2 { get; set; }

            /// <summary>
            /// Sums the distinct bits of the selected buttons, which equals a bitwise OR. Example:
            /// Player2Button1 and Player4Button2 give 4 + 128 = 132. Selecting all eight gives 255.
            /// </summary>
            public AdrioPlayerButtonTy get_AdrioPlayerButtonTy()
            {
                AdrioPlayerButtonTy tmp;
                tmp.un16AllButton = 0;
                if (Player1Button1) tmp.un16AllButton += Player1Button1Flag;
                if (Player1Button2) tmp.un16AllButton += Player1Button2Flag;
                if (Player2Button1) tmp.un16AllButton += Player2Button1Flag;
                if (Player2Button2) tmp.un16AllButton += Player2Button2Flag;
                if (Player3Button1) tmp.un16AllButton += Player3Button1Flag;
                if (Player3Button2) tmp.un16AllButton += Player3Button2Flag;
                if (Player4Button1) tmp.un16AllButton += Player4Button1Flag;
                if (Player4Button2) tmp.un16AllButton += Player4Button2Flag;
                return tmp;
            }
        }

        /// <summary>
        /// Builds the word for SetPlayerButtonLight and ClrPlayerButtonLight. Here the lights are
        /// bits 0 to 3, whereas the status word read through AdrioPlayerButtonInfoTy_unmarshal
        /// reports them at bits 12 to 15. Constants with the same names therefore differ between
        /// the two classes.
        /// </summary>
        public class AdrioPlayerButtonLightTy_marshal
        {
            //don't put const value in typedef struct that C# will export
            public const UInt16 Player1LightFlag = 1;
            public const UInt16 Player2LightFlag = 2;
            public const UInt16 Player3LightFlag = 4;
            public const UInt16 Player4LightFlag = 8;

            //This time, we can't use StructLayout attribute here to fill automatically the structure
            public AdrioPlayerButtonLightTy_marshal()
            {
                Player1Light = false;
                Player2Light = false;
                Player3Light = false;
                Player4Light = false;
            }

            public bool Player1Light { get; set; }
            public bool Player2Light { get; set; }
            public bool Player3Light { get; set; }
            public bool Player4Light { get; set; }

            /// <summary>
            /// Example: Player1Light and Player4Light give 1 + 8 = 9. A new instance gives 0, which
            /// selects no light.
            /// </summary>
            public AdrioPlayerButtonLightTy get_AdrioPlayerButtonLightTy()
            {
                AdrioPlayerButtonLightTy tmp;
                tmp.un16AllLight = 0;
                if (Player1Light) tmp.un16AllLight += Player1LightFlag;
                if (Player2Light) tmp.un16AllLight += Player2LightFlag;
                if (Player3Light) tmp.un16AllLight += Player3LightFlag;
                if (Player4Light) tmp.un16AllLight += Player4LightFlag;
                return tmp;
            }
        }

        /// <summary>
        /// Builds the word for SetCoinOutput and ClrCoinOutput, with one bit per coin output in
        /// bits 0 to 3.
        /// </summary>
        public class AdrioCoinOutputTy_marshal
        {
            //don't put const value in typedef struct that C# will export
            public const UInt16 Coin1OutputFlag = 1;
            public const UInt16 Coin2OutputFlag = 2;
            public const UInt16 Coin3OutputFlag = 4;
            public const UInt16 Coin4OutputFlag = 8;

            //This time, we can't use StructLayout attribute here to fill automatically the structure
            public AdrioCoinOutputTy_marshal()
            {
                Coin1Output= false;
                Coin2Output= false;
                Coin3Output= false;
                Coin4Output= false;
            }

            public bool Coin1Output { get; set; }
            public bool Coin2Output { get; set; }
            public bool Coin3Output { get; set; }
            public bool Coin4Output { get; set; }

            /// <summary>
            /// Example: Coin2Output and Coin3Output give 2 + 4 = 6. Each flag is added once at
            /// most, so the sum never exceeds 15.
            /// </summary>
            public AdrioCoinOutputTy get_AdrioCoinOutputTy()
            {
                AdrioCoinOutputTy tmp;
                tmp.un16AllCoinOutput = 0;
                if (Coin1Output) tmp.un16AllCoinOutput += Coin1OutputFlag;
                if (Coin2Output) tmp.un16AllCoinOutput += Coin2OutputFlag;
                if (Coin3Output) tmp.un16AllCoinOutput += Coin3OutputFlag;
                if (Coin4Output) tmp.un16AllCoinOutput += Coin4OutputFlag;
                return tmp;
            }
        }


        //Size=2 as sizeof(AdrioRstTicketFeederCntTy)
        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioRstTicketFeederCntTy
        {
            /// <summary>
            /// Bits 0 to 3 select feeders 1 to 4, using the TckFeederNFlag values of
            /// AdrioRstTicketFeederCntTy_marshal.
            /// </summary>
            public UInt16 un16AllFeeder;
        }

        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioPlayerButtonTy
        {
            /// <summary>
            /// Bits 0 to 7 follow the PlayerNButtonMFlag layout of AdrioPlayerButtonTy_marshal. The
            /// player-button callback also delivers this struct, so its word decodes with the same
            /// constants.
            /// </summary>
            public UInt16 un16AllButton;
        }

        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioPlayerButtonLightTy
        {
            /// <summary>
            /// Bits 0 to 3 are the four player lights, as laid out by
            /// AdrioPlayerButtonLightTy_marshal.
            /// </summary>
            public UInt16 un16AllLight;
        }

        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioCoinOutputTy
        {
            /// <summary>
            /// Bits 0 to 3 are the four coin outputs, as laid out by AdrioCoinOutputTy_marshal.
            /// </summary>
            public UInt16 un16AllCoinOutput;
        }

        [StructLayout(LayoutKind.Sequential, Size = 4, CharSet = CharSet.Unicode)]
        public struct AdrioTicketFeederEvtTy
        {
            /// <summary>
            /// Two 16-bit fields give 4 bytes. The ticket callback receives this struct by value,
            /// carrying the id of the feeder the event concerns and a status word.
            /// </summary>
            public UInt16 un16FeederId;
            public UInt16 un16Status;
        }

        public class AdrioTicketFeederEvtTy_marshal
        {
            public AdrioTicketFeederEvtTy_marshal()
            {
            }

            /// <summary>
            /// Returns a zeroed AdrioTicketFeederEvtTy with feeder id and status both 0.
            /// </summary>
            public static AdrioTicketFeederEvtTy get_AdrioTicketFeederEvtTy()
            {
                AdrioTicketFeederEvtTy tmp;
                tmp.un16FeederId = 0;
                tmp.un16Status = 0;
                return tmp;
            }
        }


        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioRstCoinCounterTy
        {
            /// <summary>
            /// Two coin inputs per door across bits 0 to 7, in the layout of the DoorNInMFlag
            /// constants below.
            /// </summary>
            public UInt16 un16AllDoor;
        }

        /// <summary>
        /// Decodes an AdrioRstCoinCounterTy word into eight booleans. Its constants must match
        /// those of AdrioRstCoinCounterTy_marshal, because both describe the same word.
        /// </summary>
        public class AdrioRstCoinCounterTy_unmarshal
        {
            /// <summary>
            /// Door N input 1 is bit 2(N-1) and input 2 the bit above it, so doors 1 to 4 fill bits
            /// 0 to 7.
            /// </summary>
            public const UInt16 Door1In1Flag = 1;
            public const UInt16 Door1In2Flag = 2;
            public const UInt16 Door2In1Flag = 4;
            public const UInt16 Door2In2Flag = 8;
            public const UInt16 Door3In1Flag = 16;
            public const UInt16 Door3In2Flag = 32;
            public const UInt16 Door4In1Flag = 64;
            public const UInt16 Door4In2Flag = 128;

            private UInt16 un16AllDoor;
            public readonly bool Door1In1, Door1In2, Door2In1, Door2In2, Door3In1, Door3In2, Door4In1, Door4In2;
            /// <summary>
            /// Example: un16AllDoor = 0x41 = 64 + 1 sets Door1In1 and Door4In1, and all other
            /// inputs are false.
            /// </summary>
            public AdrioRstCoinCounterTy_unmarshal(AdrioRstCoinCounterTy CoinCounter)
            {
                un16AllDoor = CoinCounter.un16AllDoor;
                Door1In1= test_flag(Door1In1Flag);
                Door1In2= test_flag(Door1In2Flag);
                Door2In1= test_flag(Door2In1Flag);
                Door2In2= test_flag(Door2In2Flag);
                Door3In1= test_flag(Door3In1Flag);
                Door3In2= test_flag(Door3In2Flag);
                Door4In1= test_flag(Door4In1Flag);
                Door4In2= test_flag(Door4In2Flag);
            }

            private bool test_flag(UInt16 flag) => (un16AllDoor & flag) == flag;
        }

        /// <summary>
        /// Builds the word ResetCoinCountAdrio5 takes, selecting which door inputs to reset. A new
        /// instance selects none.
        /// </summary>
        public class AdrioRstCoinCounterTy_marshal
        {
            //don't put const value in typedef struct that C# will export
            public const UInt16 Door1In1Flag = 1;
            public const UInt16 Door1In2Flag = 2;
            public const UInt16 Door2In1Flag = 4;
            public const UInt16 Door2In2Flag = 8;
            public const UInt16 Door3In1Flag = 16;
            public const UInt16 Door3In2Flag = 32;
            public const UInt16 Door4In1Flag = 64;
            public const UInt16 Door4In2Flag = 128;

            //This time, we can't use StructLayout attribute here to fill automatically the structure
            public AdrioRstCoinCounterTy_marshal()
            {
                Door1In1 = false;
                Door1In2 = false;
                Door2In1 = false;
                Door2In2 = false;
                Door3In1 = false;
                Door3In2 = false;
                Door4In1 = false;
                Door4In2 = false;
            }

            public bool Door1In1 { get; set; }
            public bool Door1In2 { get; set; }
            public bool Door2In1 { get; set; }
            public bool Door2In2 { get; set; }
            public bool Door3In1 { get; set; }
            public bool Door3In2 { get; set; }
            public bool Door4In1 { get; set; }
            public bool Door4In2 { get; set; }

            /// <summary>
            /// Example: Door1In2 and Door3In1 give 2 + 16 = 18. With all eight set the sum is 255.
            /// </summary>
            public AdrioRstCoinCounterTy get_AdrioRstCoinCounterTy()
            {
                AdrioRstCoinCounterTy tmp;
                tmp.un16AllDoor = 0;
                if (Door1In1) tmp.un16AllDoor += Door1In1Flag;
                if (Door1In2) tmp.un16AllDoor += Door1In2Flag;
                if (Door2In1) tmp.un16AllDoor += Door2In1Flag;
                if (Door2In2) tmp.un16AllDoor += Door2In2Flag;
                if (Door3In1) tmp.un16AllDoor += Door3In1Flag;
                if (Door3In2) tmp.un16AllDoor += Door3In2Flag;
                if (Door4In1) tmp.un16AllDoor += Door4In1Flag;
                if (Door4In2) tmp.un16AllDoor += Door4In2Flag;
                return tmp;
            }
        }

        [StructLayout(LayoutKind.Sequential, Size = 4, CharSet = CharSet.Unicode)]
        public struct AdrioCoinCounterTy
        {
            /// <summary>
            /// Only one 16-bit field is declared, and Size = 4 pads the struct to 4 bytes. That
            /// padded size is what each door slot occupies inside AdrioCoinCounterEvtTy.
            /// </summary>
            public UInt16 un16CoinInput1;
        }

        public class AdrioCoinCounterTy_marshal
        {
            public AdrioCoinCounterTy_marshal()
            {
            }

            /// <summary>
            /// Returns a zeroed counter to pass by ref to GetCurrentCoinCountAdrio5.
            /// </summary>
            public static AdrioCoinCounterTy get_AdrioCoinCounterTy()
            {
                AdrioCoinCounterTy tmp;
                tmp.un16CoinInput1 = 0;
                return tmp;
            }
        }

        /// <summary>
        /// Decodes the operator keypad word. AdrioReadInputTy_unmarshal reuses this class, so the
        /// key bit layout is defined in one place.
        /// </summary>
        public class AdrioKeypadTy_unmarshal
        {
            /// <summary>
            /// Enter is bit 0, down bit 1, select bit 2 and up bit 3.
            /// </summary>
            public const UInt16 KeyEnterFlag = 1;
            public const UInt16 KeyDownFlag = 2;
            public const UInt16 KeySelFlag = 4;
            public const UInt16 KeyUpFlag = 8;

            private UInt16 un16AllKeys;
            public readonly bool KeyEnter, KeyDown, KeySel, KeyUp;

            /// <summary>
            /// Example: un16AllKeys = 9 (8 + 1) sets KeyEnter and KeyUp, and KeyDown and KeySel
            /// stay false.
            /// </summary>
            public AdrioKeypadTy_unmarshal(AdrioKeypadTy keypad)
            {
                un16AllKeys = keypad.un16AllKeys;
                KeyEnter = test_flag(KeyEnterFlag);
                KeyDown = test_flag(KeyDownFlag);
                KeySel = test_flag(KeySelFlag);
                KeyUp = test_flag(KeyUpFlag);
            }

            private bool test_flag(UInt16 flag) => (un16AllKeys & flag) == flag;

        }

        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioKeypadTy
        {
            public UInt16 un16AllKeys;
        }

        [StructLayout(LayoutKind.Sequential, Size = 2, CharSet = CharSet.Unicode)]
        public struct AdrioEventMaskTy
        {
            /// <summary>
            /// Bits 0 to 3 select operator keypad, coin, ticket and user button events, as defined
            /// by AdrioEventMaskTy_marshal and AdrioEventMaskTy_unmarshal.
            /// </summary>
            public UInt16 un16EventMask;
        }

        /// <summary>
        /// Decodes the mask GetEventMaskAdrio5 fills into four booleans, using the same bit values
        /// as AdrioEventMaskTy_marshal.
        /// </summary>
        public class AdrioEventMaskTy_unmarshal
        {
            public const UInt16 OperatorKeypadEventMaskFlag = 1;
            public const UInt16 CoinEventMaskFlag = 2;
            public const UInt16 TicketEventMaskFlag = 4;
            public const UInt16 UserButtonEventMaskFlag = 8;

            private UInt16 un16EventMask;
            public readonly bool OperatorKeypadEvent, CoinEvent, TicketEvent, UserButtonEvent;

            public AdrioEventMaskTy_unmarshal(AdrioEventMaskTy EventMask)
            {
                un16EventMask = EventMask.un16EventMask;

                OperatorKeypadEvent = test_flag(OperatorKeypadEventMaskFlag);
                CoinEvent = test_flag(CoinEventMaskFlag);
                TicketEvent = test_flag(TicketEventMaskFlag);
                UserButtonEvent = test_flag(UserButtonEventMaskFlag);
            }

            private bool test_flag(UInt16 flag) => (un16EventMask & flag) == flag;
        }

        /// <summary>
        /// Builds the mask passed to SetEventMaskAdrio5 or ClrEventMaskAdrio5. Its
        /// get_AdrioRstTicketFeederCntTy method returns an AdrioEventMaskTy.
        /// </summary>
        public class AdrioEventMaskTy_marshal
        {
            //don't put const value in typedef struct that C# will export
            public const UInt16 OperatorKeypadEventMaskFlag = 1;
            public const UInt16 CoinEventMaskFlag = 2;
            public const UInt16 TicketEventMaskFlag = 4;
            public const UInt16  UserButtonEventMaskFlag = 8;

            //This time, we can't use StructLayout attribute here to fill automatically the structure
            public AdrioEventMaskTy_marshal()
            {
                OperatorKeypadEvent = false;
                CoinEvent = false;
                TicketEvent = false;
                UserButtonEvent = false;
            }

            public bool OperatorKeypadEvent { get; set; }
            public bool CoinEvent { get; set; }
            public bool TicketEvent { get; set; }
            public bool UserButtonEvent { get; set; }

            /// <summary>
            /// Example: CoinEvent and TicketEvent give 2 + 4 = 6. A new instance yields 0, which
            /// selects no event.
            /// </summary>
            public AdrioEventMaskTy get_AdrioRstTicketFeederCntTy()
            {
                AdrioEventMaskTy tmp;
                tmp.un16EventMask = 0;
                if (OperatorKeypadEvent) tmp.un16EventMask += OperatorKeypadEventMaskFlag;
                if (CoinEvent) tmp.un16EventMask += CoinEventMaskFlag;
                if (TicketEvent) tmp.un16EventMask += TicketEventMaskFlag;
                if (UserButtonEvent) tmp.un16EventMask += UserButtonEventMaskFlag;
                return tmp;
            }
        }

        /// <summary>
        /// Three 2-byte words make 6 bytes. A C# struct without an attribute defaults to sequential
        /// layout, so the field order button word, ticket/coin word, key word is the order
        /// GetReadInputAdrio5 must write them.
        /// </summary>
        public struct AdrioReadInputTy
        {
            //Note: due to structures alignment, we can't do simple structure 
            //but we need 3 structures to fill here the AdrioReadInputTy internal data
            public AdrioReadInputTy_sButton sButton;
            public AdrioReadInputTy_sTicket_Coin sTicket_Coin;
            public AdrioKeypadTy sKey;
        };

        public struct AdrioReadInputTy_sButton
        {
            public UInt16 un16AllBits;
        }

        public struct AdrioReadInputTy_sTicket_Coin
        {
            public UInt16 un16AllBits;
        }


        public class AdrioReadInputTy_marshal
        {
            public AdrioReadInputTy_marshal()
            {
            }

            /// <summary>
            /// Zeroes all three inner words before assembling the struct. Every field must be
            /// assigned before the struct can be passed by ref to GetReadInputAdrio5.
            /// </summary>
            public static AdrioReadInputTy get_AdrioReadInputTy()
            {
                AdrioReadInputTy tmp;
                AdrioReadInputTy_sButton sButton;
                sButton.un16AllBits = 0;
                AdrioReadInputTy_sTicket_Coin sTicket_Coin;
                sTicket_Coin.un16AllBits = 0;
                AdrioKeypadTy sKey;
                sKey.un16AllKeys = 0;

                tmp.sButton= sButton;
                tmp.sTicket_Coin = sTicket_Coin;
                tmp.sKey = sKey;

                return tmp;
            }
        }


        /// <summary>
        /// Decodes the three words of AdrioReadInputTy into one set of readonly booleans. The
        /// button and ticket/coin words are tested directly, and the key word is handed to
        /// AdrioKeypadTy_unmarshal.
        /// </summary>
        public class AdrioReadInputTy_unmarshal
        {
            //Buttons bitmask
            public const UInt16 Player1B1Flag = 1;
            public const UInt16 Player1B2Flag = 2;
            public const UInt16 Player2B1Flag = 4;
            public const UInt16 Player2B2Flag = 8;
            public const UInt16 Player3B1Flag = 16;
            public const UInt16 Player3B2Flag = 32;
            public const UInt16 Player4B1Flag = 64;
            public const UInt16 Player4B2Flag = 128;
            private UInt16 un16sButtonAllBits;

            //Coins/Tickets bitmask
            public const UInt16 Opto1Flag = 1;
            public const UInt16 Opto2Flag = 2;
            public const UInt16 Opto3Flag = 4;
            public const UInt16 Opto4Flag = 8;
            public const UInt16 Door1Coin1Flag = 16;
            public const UInt16 Door1Coin2Flag = 32;
            public const UInt16 Door2Coin1Flag = 64;
            public const UInt16 Door2Coin2Flag = 128;
            public const UInt16 Door3Coin1Flag = 256;
            public const UInt16 Door3Coin2Flag = 512;
            public const UInt16 Door4Coin1Flag = 1024;
            public const UInt16 Door4Coin2Flag = 2048;
            private UInt16 un16sTickey_CoinAllBits;
            public readonly bool Player1B1, Player1B2, Player2B1, Player2B2;
            public readonly bool Player3B1, Player3B2, Player4B1, Player4B2;
            public readonly bool Opto1, Opto2, Opto3, Opto4;
            public readonly bool Door1Coin1, Door1Coin2, Door2Coin1, Door2Coin2;
            public readonly bool Door3Coin1, Door3Coin2, Door4Coin1, Door4Coin2;
            public readonly bool KeyEnter, KeyDown, KeySel, KeyUp;

        /// <summary>
        /// Example: a ticket/coin word of 0x12 = 16 + 2 sets Opto2 and Door1Coin1. A button word of
        /// 0 leaves every PlayerNBM false.
        /// </summary>
        public AdrioReadInputTy_unmarshal(AdrioReadInputTy readInput)
        {
                un16sButtonAllBits = readInput.sButton.un16AllBits;
                un16sTickey_CoinAllBits = readInput.sTicket_Coin.un16AllBits;
                // The keypad word is decoded first, and its four booleans are copied into this
                // object's key fields at the end.
                var sKeyBitField = new AdrioKeypadTy_unmarshal(readInput.sKey);

                Player1B1 = test_flag(un16sButtonAllBits, Player1B1Flag);
                Player1B2 = test_flag(un16sButtonAllBits, Player1B2Flag);
                Player2B1 = test_flag(un16sButtonAllBits, Player2B1Flag);
                Player2B2 = test_flag(un16sButtonAllBits, Player2B2Flag);

                Player3B1 = test_flag(un16sButtonAllBits, Player3B1Flag);
                Player3B2 = test_flag(un16sButtonAllBits, Player3B2Flag);
                Player4B1 = test_flag(un16sButtonAllBits, Player4B1Flag);
                Player4B2 = test_flag(un16sButtonAllBits, Player4B2Flag);

                Opto1 = test_flag(un16sTickey_CoinAllBits, Opto1Flag);
                Opto2 = test_flag(un16sTickey_CoinAllBits, Opto2Flag);
                Opto3 = test_flag(un16sTickey_CoinAllBits, Opto3Flag);
                Opto4 = test_flag(un16sTickey_CoinAllBits, Opto4Flag);

                Door1Coin1 = test_flag(un16sTickey_CoinAllBits, Door1Coin1Flag);
                Door1Coin2 = test_flag(un16sTickey_CoinAllBits, Door1Coin2Flag);
                Door2Coin1 = test_flag(un16sTickey_CoinAllBits, Door2Coin1Flag);
                Door2Coin2 = test_flag(un16sTickey_CoinAllBits, Door2Coin2Flag);

                Door3Coin1 = test_flag(un16sTickey_CoinAllBits, Door3Coin1Flag);
                Door3Coin2 = test_flag(un16sTickey_CoinAllBits, Door3Coin2Flag);
                Door4Coin1 = test_flag(un16sTickey_CoinAllBits, Door4Coin1Flag);
                Door4Coin2 = test_flag(un16sTickey_CoinAllBits, Door4Coin2Flag);

                KeyEnter = sKeyBitField.KeyEnter;
                KeyDown = sKeyBitField.KeyDown;
                KeySel = sKeyBitField.KeySel;
                KeyUp = sKeyBitField.KeyUp;
        }

        /// <summary>
        /// Takes the word as an argument because this class tests two different words, unlike the
        /// single-word test_flag helpers of the other classes.
        /// </summary>
        private bool test_flag(UInt16 bitfield, UInt16 flag) => (bitfield & flag) == flag;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AdrioCoinCounterEvtTy
        {
            /// <summary>
            /// Four counters, each padded to 4 bytes, make a 16-byte struct that the coin callback
            /// receives by value, one slot per door in order.
            /// </summary>
            public AdrioCoinCounterTy Door1, Door2, Door3, Door4;
        }

        /// <summary>
        /// Six single-byte fields with default sequential layout, received by value by the spinner
        /// status callback.
        /// </summary>
        public struct AdrioSpinnerStatusTy
        {
            public byte un8SpinnerStatus;
            public byte un8IsSpinnerSpinning;
            public byte un8FirstSpinnerCount;
            public byte un8SpinnerRotation;
            public byte un8SpinnerHighTicks;
            public byte un8SpinnerLowTicks;
        }

        /// <summary>
        /// Cdecl marks these delegate types as callable from native code. A delegate passed to
        /// InitLib stays valid only while the managed side holds a reference to it, because the
        /// garbage collector may otherwise reclaim it while the library still calls the pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FuncAdrioKeyboardEvent(AdrioKeypadTy KeypadEvent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FuncAdrioCoinEvent(AdrioCoinCounterEvtTy CoinCounterEvent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FuncAdrioTicketEvent(AdrioTicketFeederEvtTy TicketFeederEvent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FuncAdrioPlayerButtonEvent(AdrioPlayerButtonTy PlayerButtonEvent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FuncAdrioSpinnerStatusEvent(AdrioSpinnerStatusTy SpinnerStatusEvent);

        /// <summary>
        /// Returns a plain bool instead of an error code. With default interop marshaling the
        /// native return is read as a 4-byte BOOL, where nonzero means true, and the struct passed
        /// by ref receives a version and revision.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetInvalidTargetVersion", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern bool GetInvalidTargetVersion(ref AdrioTargetVersionTy pTargetVersion);

        /// <summary>
        /// Takes the feeder id separately and fills pTicketToFeed through ref. Start from a zeroed
        /// struct from AdrioTicketToFeedTy_marshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetTicketFeederCountToFeedAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetTicketFeederCountToFeedAdrio5(UInt16 un16FeederId, ref AdrioTicketToFeedTy pTicketToFeed);

        /// <summary>
        /// Sends a feeder id and a ticket count by value in one 4-byte struct.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetTicketFeederCountToFeedAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR SetTicketFeederCountToFeedAdrio5(AdrioTicketToFeedTy TicketToFeedCount);

        /// <summary>
        /// Fills all four feeder counters and the empty-flag word at once. Decode the result with
        /// AdrioFeededTicketTy_unmarshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetTicketFeederCountAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetTicketFeederCountAdrio5(ref AdrioFeededTicketTy pFeededTicket);

        /// <summary>
        /// Both overloads bind the same entry point and pass one 16-bit value. This one takes the
        /// struct built by AdrioRstTicketFeederCntTy_marshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ResetTicketFeederAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ResetTicketFeederAdrio5(AdrioRstTicketFeederCntTy RstTicketFeederCount);

        /// <summary>
        /// Takes the raw feeder bit word directly, for example 5 for feeders 1 and 3.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ResetTicketFeederAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ResetTicketFeederAdrio5(UInt16 RstTicketFeederCount);

        /// <summary>
        /// Fills one counter for the coin input chosen by un16UserCoinID. Start from
        /// AdrioCoinCounterTy_marshal.get_AdrioCoinCounterTy.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCurrentCoinCountAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetCurrentCoinCountAdrio5(UInt16 un16UserCoinID, ref AdrioCoinCounterTy pCoinCounter);

        /// <summary>
        /// Takes the door-input word built by AdrioRstCoinCounterTy_marshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ResetCoinCountAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ResetCoinCountAdrio5(AdrioRstCoinCounterTy RstCoinCounter);

        /// <summary>
        /// Reads buttons, optos, coin inputs and keys in one call. Start from
        /// AdrioReadInputTy_marshal.get_AdrioReadInputTy and decode with
        /// AdrioReadInputTy_unmarshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetReadInputAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetReadInputAdrio5(ref AdrioReadInputTy pReadInput);

        /// <summary>
        /// Fills the version and revision reported for the board through ref.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetTargetVersion", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetTargetVersion(ref AdrioTargetVersionTy pTargetVersion);

        /// <summary>
        /// Takes no arguments and reports its outcome only through the error code.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ResetTarget", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ResetTarget(); 

        /// <summary>
        /// Fills the current event mask through ref. Decode it with AdrioEventMaskTy_unmarshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetEventMaskAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetEventMaskAdrio5(ref AdrioEventMaskTy pEventMask);

        /// <summary>
        /// Set and Clr both take a mask from AdrioEventMaskTy_marshal, naming the event kinds they
        /// apply to.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetEventMaskAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR SetEventMaskAdrio5(AdrioEventMaskTy EventMask);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ClrEventMaskAdrio5", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ClrEventMaskAdrio5(AdrioEventMaskTy EventMask);

        /// <summary>
        /// Takes the per-player button word from AdrioPlayerButtonTy_marshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ResetPlayerButtonCount", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ResetPlayerButtonCount(AdrioPlayerButtonTy PlayerButton);

        /// <summary>
        /// Fills flags and counters through ref. AdrioPlayerButtonInfoTy_unmarshal decodes only the
        /// flag word, so the counters are read straight from the struct.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetPlayerButtonStatus", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetPlayerButtonStatus(ref AdrioPlayerButtonInfoTy pPlayerButtonInfo);

        /// <summary>
        /// Set and Clr take the light word from AdrioPlayerButtonLightTy_marshal, with lights in
        /// bits 0 to 3.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetPlayerButtonLight", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR SetPlayerButtonLight(AdrioPlayerButtonLightTy PlayerButtonLight);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ClrPlayerButtonLight", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ClrPlayerButtonLight(AdrioPlayerButtonLightTy PlayerButtonLight);

        /// <summary>
        /// Set and Clr take the output word from AdrioCoinOutputTy_marshal.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetCoinOutput", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR SetCoinOutput(AdrioCoinOutputTy CoinOutput);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ClrCoinOutput", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR ClrCoinOutput(AdrioCoinOutputTy CoinOutput);

        /// <summary>
        /// Motor id and duty cycle are single bytes, so each ranges from 0 to 255. The duration in
        /// milliseconds is 16-bit, capping one call at 65535 ms.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetMotorPwmDutyCycle", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR SetMotorPwmDutyCycle(byte un8MotorId, byte un8PwmDutyCycle, UInt16 iMsDuration);

        /// <summary>
        /// Writes the duty cycle of the given motor into the byte passed by ref.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMotorPwmDutyCycle", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR GetMotorPwmDutyCycle(byte un8MotorId, ref byte un8PwmDutyCycle);

        /// <summary>
        /// Takes only the motor id.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "StopMotorPwm", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR StopMotorPwm(byte un8MotorId);

        //Begin of Lib functions
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InitLib", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern KABOOM_DLL_ERROR InitLib(Int32 nSerialPort,
                                                  [In, MarshalAs(UnmanagedType.FunctionPtr)] FuncAdrioKeyboardEvent pFctKeyboardCallBack,
                                                  [In, MarshalAs(UnmanagedType.FunctionPtr)] FuncAdrioCoinEvent pFctCoinCallBack,
                                                  [In, MarshalAs(UnmanagedType.FunctionPtr)] FuncAdrioTicketEvent pFctTicketCallBack,
                                                  [In, MarshalAs(UnmanagedType.FunctionPtr)] FuncAdrioPlayerButtonEvent pFctPlayerButtonCallBack,
                                                  [In, MarshalAs(UnmanagedType.FunctionPtr)] FuncAdrioSpinnerStatusEvent pFctSpinnerStatusCallBack);
        /// <summary>
        /// Returns nothing, so it gives no error code. Callback delegates handed to InitLib must
        /// stay referenced at least until this call.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CloseLib", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern void CloseLib();
    }
}
