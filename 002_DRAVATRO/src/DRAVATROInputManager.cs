/*
 * Turns cabinet button events and keypad keys into per-frame input states for three players and
 * the operator menu. Start creates one KaboomKeyInput per KaboomButtons value and subscribes
 * OnKeyEvent to KaboomManager. Each event sets flags on the matching entry and queues that entry
 * in the current pressed or released list. LateUpdate clears the edge flags of entries queued a
 * frame earlier, then moves the current lists into the previous ones. As a result, press and
 * release flags are one-shot, while the held flag lasts until a release event. The public getters
 * read these flags, and some also OR in Unity keyboard state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DRAVATROInputManager : DRAVATRO.Singleton<DRAVATROInputManager> 
{
	/// <summary>
	/// Per-button state written by cabinet events. m_GetKeyDown and m_GetKeyUp are one-shot edges
	/// that the owning manager's LateUpdate clears. m_GetKey is the held state and is changed only
	/// by SetKeyDown and SetKeyUp, so it stays true from a press event until a release event,
	/// however many frames pass.
	/// </summary>
	private class KaboomKeyInput
	{
		///////////////////////////////////////////////////////
		//* MEMBER VARIABLES
		public bool m_GetKeyDown = false;
		public bool m_GetKeyUp = false;
		public bool m_GetKey = false;
		///////////////////////////////////////////////////////

		/////////////////////////////////////////////////////////////////////////////////
		public KaboomKeyInput()
		{
		}

		/////////////////////////////////////////////////////////////////////////////////
		public void SetKeyDown()
		{
			// A press sets both the edge and the held flag; a second press with no release in
			// between simply sets them again.
			m_GetKeyDown = true;
			m_GetKey = true;
		}

		/////////////////////////////////////////////////////////////////////////////////
		public void ResetKeyDown()
		{
			m_GetKeyDown = false;
		}

		/////////////////////////////////////////////////////////////////////////////////
		public void SetKeyUp()
		{
			// A release drops the held flag at once but leaves m_GetKeyDown alone. If a press and
			// a release arrive in the same frame, both edges read true while held queries such as
			// GetLeft already read false.
			m_GetKeyUp = true;
			m_GetKey = false;
		}

		/////////////////////////////////////////////////////////////////////////////////
		public void ResetKeyUp()
		{
			m_GetKeyUp = false;
		}
	} 

	//////////////////////////////////////////////////
	private enum KaboomButtons
	{
		/// <summary>
		/// Keys of m_KaboomButtons. LEFT, RIGHT and SELECT feed the operator getters, OPERATOR
		/// feeds GetOpenOperatorKeyDown, and each player has an attack entry plus four directions.
		/// </summary>
		OPERATOR,
		LEFT,
		RIGHT,
		SELECT,
		PLAYER1_ATTACK,
		PLAYER1_UP,
		PLAYER1_DOWN,
		PLAYER1_RIGHT,
		PLAYER1_LEFT,
		PLAYER2_ATTACK,
		PLAYER2_UP,
		PLAYER2_DOWN,
		PLAYER2_RIGHT,
		PLAYER2_LEFT,
		PLAYER3_ATTACK,
		PLAYER3_UP,
		PLAYER3_DOWN,
		PLAYER3_RIGHT,
		PLAYER3_LEFT,
	}

	///////////////////////////////////////////////////////
	//* CONSTANTS
	const KeyCode	m_Player1Up						= KeyCode.Keypad1;
	/// <summary>
	/// Keypad keys that GetPlayerKeyDown ORs with each player's cabinet attack edge, one key per
	/// player ID.
	/// </summary>
	const KeyCode	m_Player2Up						= KeyCode.Keypad3;
	const KeyCode	m_Player3Up						= KeyCode.Keypad7;
	const KeyCode	m_Player4Up						= KeyCode.Keypad9;
	///////////////////////////////////////////////////////

	///////////////////////////////////////////////////////
	//* MEMBER VARIABLES
	public static bool INPUTS_LOCKED = false;
	/// <summary>
	/// Entries flagged during the previous frame, whose edge flags LateUpdate resets before
	/// replacing these lists. They are read-only wrappers over copies, so only the entries' flags
	/// are changed through them, never the lists.
	/// </summary>
	private IList<KaboomKeyInput> 						m_PreviouslyPressedButtons 		= new List<KaboomKeyInput>();
	private IList<KaboomKeyInput> 						m_PreviouslyReleasedButtons 	= new List<KaboomKeyInput>();
	/// <summary>
	/// Entries flagged since the last LateUpdate. A button pressed twice in one frame appears
	/// twice, which does no harm because resetting a flag twice has the same effect as once.
	/// </summary>
	private List<KaboomKeyInput> 						m_CurrentlyPressedButtons 		= new List<KaboomKeyInput>();
	private List<KaboomKeyInput> 						m_CurrentlyReleasedButtons 		= new List<KaboomKeyInput>();
	/// <summary>
	/// One state object per KaboomButtons value, filled in Start. OnKeyEvent and every getter index
	/// it directly, so calls made before Start throw KeyNotFoundException.
	/// </summary>
	private Dictionary<KaboomButtons, KaboomKeyInput> 	m_KaboomButtons 				= new Dictionary<KaboomButtons, KaboomKeyInput>();
	///////////////////////////////////////////////////////

	/////////////////////////////////////////////////////////////////////////////////
	private void Start()
	{
		// Every enum value must be added here, or its case in OnKeyEvent and the getters throws
		// KeyNotFoundException; Add also throws if a value is listed twice.
		m_KaboomButtons.Add(KaboomButtons.OPERATOR, 		new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.LEFT, 			new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.RIGHT, 			new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.SELECT, 			new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER1_ATTACK, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER1_UP, 		new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER1_DOWN, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER1_LEFT, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER1_RIGHT, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER2_ATTACK, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER2_UP, 		new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER2_DOWN, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER2_LEFT, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER2_RIGHT, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER3_ATTACK, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER3_UP, 		new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER3_DOWN, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER3_LEFT, 	new KaboomKeyInput());
		m_KaboomButtons.Add(KaboomButtons.PLAYER3_RIGHT, 	new KaboomKeyInput());

		// Subscribe only after the dictionary is complete, since OnKeyEvent indexes it for every
		// event it handles.
		KaboomManager.Instance.RegisterOnKeyboardEventCallback(OnKeyEvent);
	}


	/////////////////////////////////////////////////////////////////////////////////
	private void LateUpdate()
	{
		//* CLEAR ALL OF THE PREVIOUSLY PRESSED BUTTONS
		for(int ButtonInd = 0; ButtonInd < m_PreviouslyPressedButtons.Count; ++ButtonInd)
		{
			// Timing example: a press event during frame N sets m_GetKeyDown and joins the current
			// list. Frame N's LateUpdate moves the entry to the previous list without clearing it,
			// and frame N+1's LateUpdate clears it here. Readers later in frame N and in frame
			// N+1's Update therefore both see the press.
			m_PreviouslyPressedButtons[ButtonInd].ResetKeyDown();
		}

		for(int ButtonInd = 0; ButtonInd < m_PreviouslyReleasedButtons.Count; ++ButtonInd)
		{
			// Release edges follow the same two-step lifetime; the held flag m_GetKey is never
			// touched here.
			m_PreviouslyReleasedButtons[ButtonInd].ResetKeyUp();
		}

		// Copy before Clear: the previous list must keep its own entries, because the current list
		// is emptied and refilled by next frame's events.
		m_PreviouslyPressedButtons = new List<KaboomKeyInput>(m_CurrentlyPressedButtons).AsReadOnly();
		m_CurrentlyPressedButtons.Clear();

		m_PreviouslyReleasedButtons = new List<KaboomKeyInput>(m_CurrentlyReleasedButtons).AsReadOnly();
		m_CurrentlyReleasedButtons.Clear();
	}


	/////////////////////////////////////////////////////////////////////////////////
	public override void OnDestroy()
	{
		base.OnDestroy();
		// The manager's existence is checked first, so teardown does not go through
		// KaboomManager.Instance once the manager is gone.
		if(KaboomManager.Exists())
		{
			KaboomManager.Instance.UnregisterOnKeyboardEventCallback(OnKeyEvent);
		}
	}

	/////////////////////////////////////////////////////////////////////////////////
	private void SetOnKeyPressed(KaboomKeyInput i_KeyInput)
	{
		// Setting the flag and queueing the entry must go together: an entry that is flagged but
		// not queued would never have its edge cleared by LateUpdate.
		i_KeyInput.SetKeyDown();
		m_CurrentlyPressedButtons.Add(i_KeyInput);
	}

	/////////////////////////////////////////////////////////////////////////////////
	private void SetOnKeyReleased(KaboomKeyInput i_KeyInput)
	{
		i_KeyInput.SetKeyUp();
		m_CurrentlyReleasedButtons.Add(i_KeyInput);
	}

	/////////////////////////////////////////////////////////////////////////////////
	private void OnKeyEvent(KaboomButton.Button aun16Button)
	{
		// Cabinet events map one-to-one onto dictionary entries, except that UP and DOWN events
		// drive the LEFT and RIGHT entries, which the operator left and right getters read. Events
		// with no case here are ignored.
		switch (aun16Button)
		{
			case KaboomButton.Button.BUTTON_UP_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_UP_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_DOWN_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.RIGHT]);
				break;
			}
			case KaboomButton.Button.BUTTON_DOWN_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.RIGHT]);
				break;
			}
			case KaboomButton.Button.BUTTON_SELECT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.SELECT]);
				break;
			}
			case KaboomButton.Button.BUTTON_SELECT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.SELECT]);
				break;
			}
			case KaboomButton.Button.BUTTON_OPERATOR_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.OPERATOR]);
				break;
			}
			case KaboomButton.Button.BUTTON_OPERATOR_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.OPERATOR]);
				break;
			}

			////////////////////////////////////////////////////////////////////////
			//* Player 1
			case KaboomButton.Button.BUTTON_PLAYER1_ATTACK_PRESS:
			{
				// Each player's attack and four directions follow the same press and release
				// pattern; the player 2 and player 3 sections below change only the prefix.
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER1_ATTACK]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_ATTACK_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER1_ATTACK]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_UP_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER1_UP]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_UP_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER1_UP]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_DOWN_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER1_DOWN]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_DOWN_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER1_DOWN]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_LEFT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER1_LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_LEFT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER1_LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_RIGHT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER1_RIGHT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER1_RIGHT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER1_RIGHT]);
				break;
			}

			////////////////////////////////////////////////////////////////////////
			//* PLAYER2
			case KaboomButton.Button.BUTTON_PLAYER2_ATTACK_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER2_ATTACK]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_ATTACK_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER2_ATTACK]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_UP_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER2_UP]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_UP_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER2_UP]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_DOWN_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER2_DOWN]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_DOWN_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER2_DOWN]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_LEFT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER2_LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_LEFT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER2_LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_RIGHT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER2_RIGHT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER2_RIGHT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER2_RIGHT]);
				break;
			}

			////////////////////////////////////////////////////////////////////////
			//* PLAYER3
			case KaboomButton.Button.BUTTON_PLAYER3_ATTACK_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER3_ATTACK]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_ATTACK_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER3_ATTACK]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_UP_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER3_UP]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_UP_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER3_UP]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_DOWN_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER3_DOWN]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_DOWN_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER3_DOWN]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_LEFT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER3_LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_LEFT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER3_LEFT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_RIGHT_PRESS:
			{
				SetOnKeyPressed(m_KaboomButtons[KaboomButtons.PLAYER3_RIGHT]);
				break;
			}
			case KaboomButton.Button.BUTTON_PLAYER3_RIGHT_RELEASE:
			{
				SetOnKeyReleased(m_KaboomButtons[KaboomButtons.PLAYER3_RIGHT]);
				break;
			}
		}
	}

	//////////////////////////////////////////////////
	//*  Gets
	//////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////////////
	public bool GetPlayerKeyDown(ID i_ID)
	{
		bool lb_Retval = false;
		// One-shot result: true when the player's keypad key went down this frame or when their
		// cabinet attack edge is still set. Any ID not listed falls back to player one.
		switch(i_ID)
		{
			case ID.One:
			{
				lb_Retval = Input.GetKeyDown(m_Player1Up) || m_KaboomButtons[KaboomButtons.PLAYER1_ATTACK].m_GetKeyDown;
				break;
			}
			case ID.Two:
			{
				lb_Retval = Input.GetKeyDown(m_Player2Up) || m_KaboomButtons[KaboomButtons.PLAYER2_ATTACK].m_GetKeyDown;
				break;
			}

			case ID.Three:
			{
				lb_Retval = Input.GetKeyDown(m_Player3Up) || m_KaboomButtons[KaboomButtons.PLAYER3_ATTACK].m_GetKeyDown;
				break;
			}

			default:
			{
				lb_Retval = Input.GetKeyDown(m_Player1Up) || m_KaboomButtons[KaboomButtons.PLAYER1_ATTACK].m_GetKeyDown;
				break;
			}
		}

		return lb_Retval;
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetOperatorSelectKeyDown()
	{ 
		// Cabinet SELECT edge, or Keypad2 going down this frame.
		return m_KaboomButtons[KaboomButtons.SELECT].m_GetKeyDown || Input.GetKeyDown(KeyCode.Keypad2);
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetOperatorLeftKeyDown()
	{
		// Keypad1 is also m_Player1Up, so pressing it reports both operator left and player one's
		// key down.
		return m_KaboomButtons[KaboomButtons.LEFT].m_GetKeyDown || Input.GetKeyDown(KeyCode.Keypad1);
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetOperatorRightKeyDown()
	{
		// Keypad3 is also m_Player2Up, so it reports both operator right and player two's key
		// down.
		return m_KaboomButtons[KaboomButtons.RIGHT].m_GetKeyDown || Input.GetKeyDown(KeyCode.Keypad3);
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetOpenOperatorKeyDown()
	{ 
		// Cabinet OPERATOR edge, or the O key going down this frame.
		return m_KaboomButtons[KaboomButtons.OPERATOR].m_GetKeyDown || Input.GetKeyDown(KeyCode.O);
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetAttack(ID i_ID)
	{
		bool lb_Retval = false;
		// Unlike GetPlayerKeyDown, this reads only the cabinet attack edge, with no keyboard
		// fallback; any ID not listed reads player one.
		switch(i_ID)
		{
			case ID.One:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_ATTACK].m_GetKeyDown;
				break;
			}

			case ID.Two:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER2_ATTACK].m_GetKeyDown;
				break;
			}

			case ID.Three:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER3_ATTACK].m_GetKeyDown;
				break;
			}

			default:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_ATTACK].m_GetKeyDown;
				break;
			}
		}

		return lb_Retval;
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetLeft(ID i_ID)
	{
		bool lb_Retval = false;
		// Held state: true from a left press event until its release event, across any number of
		// frames. It reads cabinet input only, and any ID not listed reads player one.
		switch(i_ID)
		{
			case ID.One:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_LEFT].m_GetKey;
				break;
			}

			case ID.Two:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER2_LEFT].m_GetKey;
				break;
			}

			case ID.Three:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER3_LEFT].m_GetKey;
				break;
			}

			default:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_LEFT].m_GetKey;
				break;
			}
		}

		return lb_Retval;
	}

	/////////////////////////////////////////////////////////////////////////////////
	public bool GetRight(ID i_ID)
	{
		bool lb_Retval = false;
		// Held state of the right direction, with the same lifetime and player-one fallback as
		// GetLeft.
		switch(i_ID)
		{
			case ID.One:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_RIGHT].m_GetKey;
				break;
			}

			case ID.Two:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER2_RIGHT].m_GetKey;
				break;
			}

			case ID.Three:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER3_RIGHT].m_GetKey;
				break;
			}

			default:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_RIGHT].m_GetKey;
				break;
			}
		}

		return lb_Retval;
	}


	/////////////////////////////////////////////////////////////////////////////////
	public bool GetUp(ID i_ID)
	{
		bool lb_Retval = false;
		// Held state of the up direction, cabinet only, with the same player-one fallback.
		switch(i_ID)
		{
			case ID.One:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_UP].m_GetKey;
				break;
			}

			case ID.Two:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER2_UP].m_GetKey;
				break;
			}

			case ID.Three:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER3_UP].m_GetKey;
				break;
			}

			default:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_UP].m_GetKey;
				break;
			}
		}

		return lb_Retval;
	}


	/////////////////////////////////////////////////////////////////////////////////
	public bool GetDown(ID i_ID)
	{
		bool lb_Retval = false;
		// Held state of the down direction, cabinet only, with the same player-one fallback.
		switch(i_ID)
		{
			case ID.One:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_DOWN].m_GetKey;
				break;
			}

			case ID.Two:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER2_DOWN].m_GetKey;
				break;
			}

			case ID.Three:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER3_DOWN].m_GetKey;
				break;
			}

			default:
			{
				lb_Retval = m_KaboomButtons[KaboomButtons.PLAYER1_DOWN].m_GetKey;
				break;
			}
		}

		return lb_Retval;
	}
}
