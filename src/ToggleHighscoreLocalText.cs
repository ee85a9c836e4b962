/*
 * Relabels the highscore toggle from ModeSelectCube.ShowingHighscores each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleHighscoreLocalText : MonoBehaviour
{
    public Text MyText;

    void OnEnable()
    {
        SetText();
    }

    public void SetText()
    {
        string key = ModeSelectCube.ShowingHighscores ? "local_scores" : "HIGHSCORES";
        MyText.text = LocalizationManager.GetString(key);
    }
}
