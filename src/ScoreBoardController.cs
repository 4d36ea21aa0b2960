/*
 * Fills the best and last score labels once, on Awake, from the "best_score" and "score"
 * preferences, showing 0 for missing keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBoardController : MonoBehaviour
{
    [SerializeField]
    private Text bestScoreValueLabel;
    [SerializeField]
    private Text scoreValueLabel;

    void Awake()
    {
        bestScoreValueLabel.text = PlayerPrefs.GetInt("best_score", 0).ToString();
        scoreValueLabel.text = PlayerPrefs.GetInt("score", 0).ToString();
    }
}
