/*
 * Binds a leaderboard row's text and rank-icon children by child name on Awake, then SetRow fills
 * them with one entry's position, name, score and rank level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGRow : MonoBehaviour
{
    public Text Position;
    public RankIcon Rank;
    public Text Name;
    public Text Score;

    void Awake()
    {
        // Only direct children are scanned, and a name that matches no child leaves that field as
        // it was.
        foreach(Transform child in transform)
        {
            if(child.name == "Position")
            {
                Position = child.gameObject.GetComponent<Text>();
            }
            if (child.name == "Rank")
            {
                Rank = child.gameObject.GetComponent<RankIcon>();
            }
            if (child.name == "Name")
            {
                Name = child.gameObject.GetComponent<Text>();
            }
            if (child.name == "Score")
            {
                Score = child.gameObject.GetComponent<Text>();
            }
        }
    }

    public void SetRow(string position, string name, int score, bool showrank)
    {
        Position.text = position;
        Name.text = name;
        // A negative score shows as blank; ResetTable passes -1 for this.
        Score.text = score < 0 ? string.Empty : score.ToString();
        // The score is treated as XP to pick the icon level; a showrank of false shows level 0.
        Rank.Value = showrank ? StatisticsManager.GetInstance().GetLevelByXP(score) : 0;
    }
}
