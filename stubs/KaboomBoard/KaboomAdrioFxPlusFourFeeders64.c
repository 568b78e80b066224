/*
 * Stand-in for the native I/O board library KaboomAdrioFxPlusFourFeeders64 (the "Adrio" board
 * driver: coin doors, four ticket feeders, player buttons and lights, coin outputs, motor PWM,
 * operator keypad), with those of the entry points KaboomAdrioFxPlusFourFeedersDll.cs imports that
 * the game calls (Mono binds an import only when it is called), in their calling convention and
 * struct layouts. It answers as one connected board of control version
 * 9 on the first serial port it is opened on and keeps the callbacks InitLib gets. A feeder feeds
 * towards the target count it is given, one ticket per counter read, unless it is out of tickets
 * (then its empty bit reads set) or jammed. Coins, keypad and player buttons come from the host
 * through StandIn_InjectEvent, an extra entry point of this stand-in only, which calls the stored
 * callback as the real board does; it also empties/refills and jams/clears feeders, which the game
 * learns by reading the feeder counts (it gives InitLib no ticket callback).
 */
#include <stdint.h>
#include <string.h>
#include <pthread.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* KABOOM_DLL_ERROR: a byte on the managed side. */
typedef uint8_t KABOOM_DLL_ERROR;
enum { NO_ERROR = 0, SERIAL_COMMUNICATION_INITIALIZATION_ERROR, SERIAL_COMMUNICATION_NOT_INITIALIZED, SERIAL_COMMUNICATION_ERROR, DLL_IO_CARD_INCOMPATIBILITY };

typedef struct { uint16_t un16CtrlVersion; uint16_t un16CtrlRevision; } AdrioTargetVersionTy;
typedef struct { uint16_t un16FeederId; uint16_t un16Cnt; } AdrioTicketToFeedTy;
typedef struct { uint16_t un16Cnt1, un16Cnt2, un16Cnt3, un16Cnt4; uint16_t un16AllFeederEmpty; } AdrioFeededTicketTy;
typedef struct { uint16_t un16AllFeeder; } AdrioRstTicketFeederCntTy;
typedef struct { uint16_t un16AllButton; } AdrioPlayerButtonTy;
typedef struct { uint16_t un16AllLight; } AdrioPlayerButtonLightTy;
typedef struct { uint16_t un16AllCoinOutput; } AdrioCoinOutputTy;
typedef struct { uint16_t un16FeederId; uint16_t un16Status; } AdrioTicketFeederEvtTy;
typedef struct { uint16_t un16AllDoor; } AdrioRstCoinCounterTy;
/* 4 bytes (Size = 4 on the managed side), of which only the first counter is named there. */
typedef struct { uint16_t un16CoinInput1; uint16_t un16Unused; } AdrioCoinCounterTy;
typedef struct { AdrioCoinCounterTy Door1, Door2, Door3, Door4; } AdrioCoinCounterEvtTy;
typedef struct { uint16_t un16AllKeys; } AdrioKeypadTy;
typedef struct { uint8_t un8SpinnerStatus, un8IsSpinnerSpinning, un8FirstSpinnerCount, un8SpinnerRotation, un8SpinnerHighTicks, un8SpinnerLowTicks; } AdrioSpinnerStatusTy;

typedef void (*FuncAdrioKeyboardEvent)(AdrioKeypadTy);
typedef void (*FuncAdrioCoinEvent)(AdrioCoinCounterEvtTy);
typedef void (*FuncAdrioTicketEvent)(AdrioTicketFeederEvtTy);
typedef void (*FuncAdrioPlayerButtonEvent)(AdrioPlayerButtonTy);
typedef void (*FuncAdrioSpinnerStatusEvent)(AdrioSpinnerStatusTy);

#define NB_FEEDERS 4
#define NB_COIN_INPUTS 8	/* two inputs per door, index (door - 1) * 2 + (input - 1), as the reset bits */
#define NB_MOTORS 256
#define CTRL_VERSION 9
#define CTRL_REVISION 0

/* Event kinds of StandIn_InjectEvent. */
#define STANDIN_COIN 0			/* value: door 1..4; one coin on the door's input 1 */
#define STANDIN_KEYPAD 1		/* value: the whole keypad word (bit 0 operator, 1 down, 2 select, 3 up) */
#define STANDIN_PLAYER_BUTTONS 2	/* value: the whole player-button word (4 bits per player: down, up, left, right) */
#define STANDIN_FEEDERS_EMPTY 3		/* value: the out-of-tickets word (bit n feeder n + 1; 0 all refilled) */
#define STANDIN_FEEDERS_JAMMED 4	/* value: the jammed word (bit n feeder n + 1; 0 all cleared) */

static pthread_mutex_t ms_Lock = PTHREAD_MUTEX_INITIALIZER;
static int ms_Open;
static FuncAdrioKeyboardEvent ms_KeyboardCb;
static FuncAdrioCoinEvent ms_CoinCb;
static FuncAdrioTicketEvent ms_TicketCb;
static FuncAdrioPlayerButtonEvent ms_PlayerButtonCb;
static FuncAdrioSpinnerStatusEvent ms_SpinnerCb;

static uint16_t ms_FeederCount[NB_FEEDERS];
static uint16_t ms_FeederTarget[NB_FEEDERS];
static uint16_t ms_FeederEmpty;		/* bit n: feeder n + 1 out of tickets */
static uint16_t ms_FeederJammed;	/* bit n: feeder n + 1 jammed */
static uint16_t ms_CoinCount[NB_COIN_INPUTS];
static uint16_t ms_Keypad;
static uint16_t ms_PlayerButtons;
static uint16_t ms_ButtonCount[8];	/* presses of button 1 and 2 (down, up) per player */
static uint16_t ms_Lights;
static uint16_t ms_CoinOutputs;
static uint8_t ms_MotorDuty[NB_MOTORS];
static int64_t ms_MotorEndMs[NB_MOTORS];

static int64_t NowMs(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* Every entry point with an error code takes the lock and answers NOT_INITIALIZED while closed. */
#define BEGIN() pthread_mutex_lock(&ms_Lock); if (!ms_Open) { pthread_mutex_unlock(&ms_Lock); return SERIAL_COMMUNICATION_NOT_INITIALIZED; }
#define END(e) pthread_mutex_unlock(&ms_Lock); return (e)

EXPORT KABOOM_DLL_ERROR InitLib(int32_t i_SerialPort, FuncAdrioKeyboardEvent i_KeyboardCb, FuncAdrioCoinEvent i_CoinCb, FuncAdrioTicketEvent i_TicketCb, FuncAdrioPlayerButtonEvent i_PlayerButtonCb, FuncAdrioSpinnerStatusEvent i_SpinnerCb)
{
	pthread_mutex_lock(&ms_Lock);
	ms_Open = 1;
	ms_KeyboardCb = i_KeyboardCb;
	ms_CoinCb = i_CoinCb;
	ms_TicketCb = i_TicketCb;
	ms_PlayerButtonCb = i_PlayerButtonCb;
	ms_SpinnerCb = i_SpinnerCb;
	END(NO_ERROR);
}

EXPORT void CloseLib(void)
{
	pthread_mutex_lock(&ms_Lock);
	ms_Open = 0;
	ms_KeyboardCb = 0;
	ms_CoinCb = 0;
	ms_TicketCb = 0;
	ms_PlayerButtonCb = 0;
	ms_SpinnerCb = 0;
	pthread_mutex_unlock(&ms_Lock);
}

EXPORT KABOOM_DLL_ERROR GetTargetVersion(AdrioTargetVersionTy *o_Version)
{
	BEGIN();
	o_Version->un16CtrlVersion = CTRL_VERSION;
	o_Version->un16CtrlRevision = CTRL_REVISION;
	END(NO_ERROR);
}

/* The feeders: the target is an absolute counter value; each read feeds one more ticket towards it
 * on a feeder neither empty nor jammed. */
EXPORT KABOOM_DLL_ERROR SetTicketFeederCountToFeedAdrio5(AdrioTicketToFeedTy i_ToFeed)
{
	BEGIN();
	if (i_ToFeed.un16FeederId >= NB_FEEDERS)
	{
		END(SERIAL_COMMUNICATION_ERROR);
	}
	ms_FeederTarget[i_ToFeed.un16FeederId] = i_ToFeed.un16Cnt;
	END(NO_ERROR);
}

EXPORT KABOOM_DLL_ERROR GetTicketFeederCountAdrio5(AdrioFeededTicketTy *o_Fed)
{
	int i;
	BEGIN();
	for (i = 0; i < NB_FEEDERS; i++)
	{
		if (ms_FeederCount[i] != ms_FeederTarget[i] && !((ms_FeederEmpty | ms_FeederJammed) & (1 << i)))
		{
			ms_FeederCount[i]++;
		}
	}
	o_Fed->un16Cnt1 = ms_FeederCount[0];
	o_Fed->un16Cnt2 = ms_FeederCount[1];
	o_Fed->un16Cnt3 = ms_FeederCount[2];
	o_Fed->un16Cnt4 = ms_FeederCount[3];
	o_Fed->un16AllFeederEmpty = ms_FeederEmpty;
	END(NO_ERROR);
}

/* Bit n clears feeder n + 1: its counter and its target. */
EXPORT KABOOM_DLL_ERROR ResetTicketFeederAdrio5(AdrioRstTicketFeederCntTy i_Reset)
{
	int i;
	BEGIN();
	for (i = 0; i < NB_FEEDERS; i++)
	{
		if (i_Reset.un16AllFeeder & (1 << i))
		{
			ms_FeederCount[i] = 0;
			ms_FeederTarget[i] = 0;
		}
	}
	END(NO_ERROR);
}

/* Coin counters: cumulative per door input, cleared by the reset bits. */
EXPORT KABOOM_DLL_ERROR ResetCoinCountAdrio5(AdrioRstCoinCounterTy i_Reset)
{
	int i;
	BEGIN();
	for (i = 0; i < NB_COIN_INPUTS; i++)
	{
		if (i_Reset.un16AllDoor & (1 << i))
		{
			ms_CoinCount[i] = 0;
		}
	}
	END(NO_ERROR);
}

EXPORT KABOOM_DLL_ERROR SetPlayerButtonLight(AdrioPlayerButtonLightTy i_Lights)
{
	BEGIN();
	ms_Lights |= i_Lights.un16AllLight;
	END(NO_ERROR);
}

EXPORT KABOOM_DLL_ERROR ClrPlayerButtonLight(AdrioPlayerButtonLightTy i_Lights)
{
	BEGIN();
	ms_Lights &= (uint16_t)~i_Lights.un16AllLight;
	END(NO_ERROR);
}

EXPORT KABOOM_DLL_ERROR SetCoinOutput(AdrioCoinOutputTy i_Outputs)
{
	BEGIN();
	ms_CoinOutputs |= i_Outputs.un16AllCoinOutput;
	END(NO_ERROR);
}

EXPORT KABOOM_DLL_ERROR ClrCoinOutput(AdrioCoinOutputTy i_Outputs)
{
	BEGIN();
	ms_CoinOutputs &= (uint16_t)~i_Outputs.un16AllCoinOutput;
	END(NO_ERROR);
}

/* A motor runs at the duty cycle for the duration, then reads as stopped. */
EXPORT KABOOM_DLL_ERROR SetMotorPwmDutyCycle(uint8_t i_MotorId, uint8_t i_DutyCycle, uint16_t i_MsDuration)
{
	BEGIN();
	ms_MotorDuty[i_MotorId] = i_DutyCycle;
	ms_MotorEndMs[i_MotorId] = NowMs() + i_MsDuration;
	END(NO_ERROR);
}

EXPORT KABOOM_DLL_ERROR StopMotorPwm(uint8_t i_MotorId)
{
	BEGIN();
	ms_MotorDuty[i_MotorId] = 0;
	END(NO_ERROR);
}

/*
 * Stand-in extra, not in the real library: an input event as the board would report it. The state
 * is updated and the stored callback is called outside the lock on the caller's thread. Returns 1
 * when a callback was called, 0 when the library is closed or the game gave no callback for it.
 * The feeder words are only state, read through GetTicketFeederCountAdrio5: 1 while open.
 */
EXPORT int32_t StandIn_InjectEvent(int32_t i_Kind, int32_t i_Value)
{
	int p;
	int32_t li_Set = 0;
	AdrioCoinCounterEvtTy lo_Coins;
	AdrioKeypadTy lo_Keypad;
	AdrioPlayerButtonTy lo_Buttons;
	FuncAdrioCoinEvent lo_CoinCb = 0;
	FuncAdrioKeyboardEvent lo_KeyboardCb = 0;
	FuncAdrioPlayerButtonEvent lo_PlayerButtonCb = 0;

	pthread_mutex_lock(&ms_Lock);
	if (i_Kind == STANDIN_COIN && i_Value >= 1 && i_Value <= 4)
	{
		ms_CoinCount[(i_Value - 1) * 2]++;
		memset(&lo_Coins, 0, sizeof(lo_Coins));
		lo_Coins.Door1.un16CoinInput1 = ms_CoinCount[0];
		lo_Coins.Door2.un16CoinInput1 = ms_CoinCount[2];
		lo_Coins.Door3.un16CoinInput1 = ms_CoinCount[4];
		lo_Coins.Door4.un16CoinInput1 = ms_CoinCount[6];
		lo_CoinCb = ms_Open ? ms_CoinCb : 0;
	}
	else if (i_Kind == STANDIN_KEYPAD)
	{
		ms_Keypad = (uint16_t)i_Value;
		lo_Keypad.un16AllKeys = ms_Keypad;
		lo_KeyboardCb = ms_Open ? ms_KeyboardCb : 0;
	}
	else if (i_Kind == STANDIN_PLAYER_BUTTONS)
	{
		for (p = 0; p < 4; p++)
		{
			/* count presses (rising edges) of buttons 1 and 2 of each player */
			if ((i_Value & ~ms_PlayerButtons) & (1 << (4 * p))) ms_ButtonCount[2 * p]++;
			if ((i_Value & ~ms_PlayerButtons) & (2 << (4 * p))) ms_ButtonCount[2 * p + 1]++;
		}
		ms_PlayerButtons = (uint16_t)i_Value;
		lo_Buttons.un16AllButton = ms_PlayerButtons;
		lo_PlayerButtonCb = ms_Open ? ms_PlayerButtonCb : 0;
	}
	else if (i_Kind == STANDIN_FEEDERS_EMPTY)
	{
		ms_FeederEmpty = (uint16_t)i_Value;
		li_Set = ms_Open;
	}
	else if (i_Kind == STANDIN_FEEDERS_JAMMED)
	{
		ms_FeederJammed = (uint16_t)i_Value;
		li_Set = ms_Open;
	}
	pthread_mutex_unlock(&ms_Lock);

	if (lo_CoinCb) { lo_CoinCb(lo_Coins); return 1; }
	if (lo_KeyboardCb) { lo_KeyboardCb(lo_Keypad); return 1; }
	if (lo_PlayerButtonCb) { lo_PlayerButtonCb(lo_Buttons); return 1; }
	return li_Set;
}
