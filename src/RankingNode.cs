/*
 * Fills one ranking row's labels from a RankingData entry, converting the rank with ToString and
 * assigning the score as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingNode : MonoBehaviour {

    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text scoreText;

    public void Initialize(RankingData data) {
        rankText.text = data.rank.ToString();
        nameText.text = data.name;
        scoreText.text = data.score;
    }
}
