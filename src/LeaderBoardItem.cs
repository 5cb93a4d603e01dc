/*
 * Fills one leaderboard row either with a player's entry or as a blank placeholder, only by
 * switching child objects on and off and setting texts. SetData and SetEmpty each set all seven
 * toggles themselves, so a pooled row can move between the two states in any order without
 * leftovers.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour
{
    public Text playerLabel;
    public Text scoreLabel;
    public Text rankLabel;
    public Image topThreeIcon;
    public Image selfBg;
    public Image scoreBg;
    public GameObject empty;
    

    /// <summary>
    /// Rank is zero-based: rank 0 shows the top icon labelled "1", while rank 3 hides the icon and
    /// shows the number label as "4".
    /// </summary>
    public void SetData (string name,int rank,int score,bool isSelf)
    {
        this.empty.gameObject.SetActive (false);
        this.selfBg.gameObject.SetActive (isSelf);
        this.topThreeIcon.gameObject.SetActive (rank < 3);
        this.rankLabel.gameObject.SetActive (rank>=3);
        this.playerLabel.gameObject.SetActive (true);
        this.scoreLabel.gameObject.SetActive (true);
        this.scoreBg.gameObject.SetActive (true);
        // The rank label text is written even when the label is hidden for the top three.
        this.rankLabel.text = (rank + 1).ToString();
        this.scoreLabel.text = score.ToString();
        this.playerLabel.text = name;
        // Checked after the SetActive calls above, so it follows this call's rank, also while the
        // row itself is inactive.
        if (this.topThreeIcon.gameObject.activeSelf) {
            var topIconText=this.topThreeIcon.GetComponentInChildren<Text>(true);
            topIconText.text = (rank + 1).ToString();
        }
    }

    public void SetEmpty ()
    {
        this.playerLabel.gameObject.SetActive (false);
        this.topThreeIcon.gameObject.SetActive (false);
        this.selfBg.gameObject.SetActive (false);
        this.rankLabel.gameObject.SetActive (false);
        this.scoreLabel.gameObject.SetActive (false);
        this.scoreBg.gameObject.SetActive (false);
        this.empty.gameObject.SetActive (true);
    }
}
