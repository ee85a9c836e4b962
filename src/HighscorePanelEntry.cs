/*
 * Holds one highscore row. Init copies a score record into the labels and keeps its id, seed and
 * score. Challenge sends a usage counter, then passes the id and seed to the parent canvas and
 * stores the score in GhostPlayer. View sets GhostPlayer's view flag first, so the same path
 * counts as a view.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighscorePanelEntry : MonoBehaviour
{
    public ModeSelectCanvas ParentCanvas;

    public long HighscoreId;
    public int Seed;
    public Text Number;
    public Text UserID;
    public Text Score;
    float score;
    public GameObject IsLocalPlayer;
    public Image FacebookImage;
    FacebookImage fbImage;

    public void Challenge()
    {
        // View mode always counts as a view. Otherwise only rows of other players count as
        // challenges, and a player's own row sends nothing.
        if (GhostPlayer.ViewMode)
            RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".highscoreViews:1|c");
        else if (!IsLocalPlayer.activeSelf)
            RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".highscoreChallenges:1|c");

        ParentCanvas.Challenge(HighscoreId, Seed);
        GhostPlayer.TempRecordingCurrentScore = score;
    }

    public void View()
    {
        GhostPlayer.ViewMode = true;
        Challenge();
    }

    public void Init(int number, GlobalHighscores.HighscoreContainer highscoreContainer, bool isFacebook = false)
    {
        // The marker shows only when the row's user is the signed-in user and the list is not a
        // friend list.
        IsLocalPlayer.SetActive(highscoreContainer.UserId == OFCAuthWizard.Instance.UserId && !isFacebook);
        score = (float)highscoreContainer.Score;
        Score.text = highscoreContainer.Score + string.Empty;
        Number.text = number + ":";
        if (isFacebook)
            UserID.text = FriendsWrapper.GetUsernameFromId(highscoreContainer.UserId);
        else
            UserID.text = (highscoreContainer.Username != string.Empty) ? highscoreContainer.Username : "lasthuman" + highscoreContainer.UserId;
        HighscoreId = highscoreContainer.HighscoreId;
        Seed = highscoreContainer.Seed;
        FacebookImage.gameObject.SetActive(false);
    }

    public float GetScore()
    {
        return score;
    }
}
