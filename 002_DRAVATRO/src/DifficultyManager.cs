/*
 * Holds a difficulty value that GameStart sets to 0.5; ClearPlayers, which
 * ArcadeManager.ResetPlayers calls, and the player hooks have empty bodies.
 */
using DRAVATRO;

public class DifficultyManager : Singleton<DifficultyManager>
{
	private float m_CurrentDifficulty;

	public float CurrentDifficulty => m_CurrentDifficulty;

	private void GameStart()
	{
		m_CurrentDifficulty = 0.5f;
	}

	public void ClearPlayers()
	{
	}

	private void PlayerAdded(ID i_PlayerID)
	{
	}

	private void PlayerRemoved(ID i_PlayerID)
	{
	}

	private void Start()
	{
	}
}
