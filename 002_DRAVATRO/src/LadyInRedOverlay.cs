/*
 * Message overlay for a devoured lady in red, which also shows the points she was worth.
 */
using TMPro;

using UnityEngine;

public class LadyInRedOverlay : MessageOverlay
{
    [SerializeField]
    private TextMeshProUGUI m_ScoreText;

    public void SetScore(int i_Score)
    {
        m_ScoreText.text = "$ " + i_Score.ToString();
    }
}
