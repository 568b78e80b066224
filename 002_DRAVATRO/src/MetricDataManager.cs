/*
 * Tracks a continue count that NewScores resets and AddContinues raises; AddSessionMetrics has an
 * empty body.
 */
using DRAVATRO;
using DRAVATRO.Analytics;

public class MetricDataManager : Singleton<MetricDataManager>
{
	private int m_Continues;

	public void NewScores()
	{
		m_Continues = 0;
	}

	public void AddContinues()
	{
		m_Continues++;
	}

	public void AddSessionMetrics()
	{
	}
}
