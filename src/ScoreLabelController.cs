/*
 * Shows the current session's score in the attached Text, or 0 when no session exists; calling
 * UpdateScoreLabel refreshes it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ScoreLabelController : MonoBehaviour
{
    void Start()
    {
        UpdateScoreLabel();
    }

    public void UpdateScoreLabel()
    {
        int score = 0;
        GameSession session = GameSessionController.Instance.Session;
        if (session != null)
            score = session.score;
        GetComponent<Text>().text = score.ToString();
    }
}
