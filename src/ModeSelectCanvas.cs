/*
 * Runs one face of the mode-select cube. It shows a game mode's name, description, best and
 * average times and its achievement icons, or in place of these a highscore list. FadeIn fills the
 * text and panel, waits a frame, sets the icons, then raises the CanvasGroup alpha; FadeOut lowers
 * it and then destroys the highscore entries. The static IsFacebook flag, shared by all faces,
 * chooses which list HighscorePanel.Init builds. Challenge and StartGameFromHighscore pass on to
 * the parent ModeSelectCube unless a fade is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ModeSelectCanvas : MonoBehaviour
{
    /// <summary>
    /// Static, so the choice persists across faces and scene loads.
    /// </summary>
    public static bool IsFacebook;

    public GameObject HighscorePanel, NormalPanel;

    public Text title, description, avarageTime, greatestTime; 

    public GameObject ChallengeButton;

    public RectTransform AchievementImage;

    public GameObject FacebookButton;
    public GameObject FacebookBackbutton;

    /// <summary>
    /// Set by SetDescription; SetHighscorePanel and the Facebook toggles rebuild the list for this
    /// mode.
    /// </summary>
    private GameMode currentMode;

    List<Image> achievementImages;

    public SpriteRenderer BGGradient;

    void Awake()
    {
        // Icons are cloned from the template, one per UniqueNodeID name minus two, all at the
        // template's local origin under the same parent.
        int achievementCount = Enum.GetNames(typeof(UniqueNodeID)).Length - 2;
        achievementImages = new List<Image>();
        achievementImages.Add(AchievementImage.GetComponent<Image>());

        for (int i = 0; i < achievementCount; i++)
        {
            var copy = (RectTransform)Instantiate(AchievementImage);
            copy.SetParent(AchievementImage.parent);
            copy.anchoredPosition3D = Vector3.zero;
            copy.localEulerAngles = Vector3.zero;
            copy.localScale = Vector3.one;

            achievementImages.Add(copy.GetComponent<Image>());
        }
        foreach (var image in achievementImages)
        {
            // All icons start invisible until SetAchievementImages marks the earned ones.
            image.color = Color.clear;
        }
    }

    public IEnumerator FadeIn(GameMode mode, bool isHighscore = false)
    {
        var t = 0f;

        var cg = GetComponent<CanvasGroup>();

        SetDescription(mode);

        SetHighscorePanel(isHighscore);

        yield return null;

        SetAchievementImages(mode);

        // At speed 3.1, t reaches 1 after about 0.32 s, so the fade takes roughly a third of a
        // second whatever the frame rate.
        while (t < 1)
        {
            t += Time.deltaTime * 3.1f;
            cg.alpha = Mathf.Lerp(0f, 1f, t);

            yield return null;
        }
    }

    public void SetAchievementImages(GameMode mode)
    {
        string[] achievementNames = Enum.GetNames(typeof(UniqueNodeID));

        // The first and last enum names are skipped, so name i maps to icon i - 1. Keys look like
        // mode + "_unique_node_" + name, and any value above 0 counts as earned.
        for (int i = 1; i < achievementNames.Length - 1; i++)
        {
            if (PlayerPrefs.GetInt(mode.ToString() + "_unique_node_" + achievementNames[i], 0) > 0)
            {
                achievementImages[i - 1].color = new Color(1, 1, 1, 0.67f);
            }
            else
            {
                achievementImages[i - 1].color = Color.clear;
            }
        }
    }

    public void SetHighscorePanel(bool isHighscore)
    {
        NormalPanel.SetActive(!isHighscore);
        HighscorePanel.SetActive(isHighscore);

        // The old entries are destroyed and the list cleared before Init, so the rows are not
        // duplicated; Init uses currentMode, which is why FadeIn calls SetDescription first.
        if (isHighscore)
        {
            var panel = HighscorePanel.GetComponent<HighscorePanel>();
            foreach (var panelEntry in panel.Entries)
            {
                Destroy(panelEntry.gameObject);
            }

            FacebookButton.SetActive(!IsFacebook);
            FacebookBackbutton.SetActive(IsFacebook);

            panel.Entries.Clear();
            panel.Init(currentMode, IsFacebook);
        }
    }

    public void SetDescription(GameMode mode)
    {
        currentMode = mode;
        // Setting the mode first lets the background name and the GameDescription text below refer
        // to this mode.
        GameSettings.SetMode(mode);
        var background = ((GameObject)Resources.Load("backgrounds/" + GameSettings.BackgroundName)).GetComponent<Background>();
        Background.SetShading(background.Shading);

        BGGradient.color = background.BGGradientColor;

        title.text = GameDescription.ModeName;
        description.text = GameDescription.ModeDescription;

        // Times are stored as integer hundredths: 1234 shows as 12.34. The default -1 becomes
        // -0.01, which is below zero and shows "null".
        var time = (float)PlayerPrefs.GetInt(mode.ToString() + "_survivalTime_" + 9, -1);
        time /= 100;

        if (time < 0)
        {
            ChallengeButton.SetActive(false);
            greatestTime.text = "null";
        }
        else
        {
            // A best time enables the challenge button for every mode except the tutorial.
            ChallengeButton.SetActive(mode != GameMode.Tutorial);
            greatestTime.text = time + "";
        }

        time = (float)PlayerPrefs.GetInt(mode.ToString() + "_avgScore", -1);
        time /= 100;

        if (time < 0)
        {
            avarageTime.text = "null";
        }
        else
        {
            avarageTime.text = time + "";
        }
    }

    

    public IEnumerator FadeOut()
    {
        var t = 0f;

        var cg = GetComponent<CanvasGroup>();

        while (t < 1)
        {
            t += Time.deltaTime * 3.1f;
            cg.alpha = Mathf.Lerp(1f, 0f, t);

            yield return null;
        }
        // Entries are removed only after the fade ends, so the list stays visible while it fades.
        foreach (var panelEntry in HighscorePanel.GetComponent<HighscorePanel>().Entries)
        {
            Destroy(panelEntry.gameObject);
        }
        HighscorePanel.GetComponent<HighscorePanel>().Entries.Clear();

    }

    public void Challenge(long highscoreId, int seed)
    {
        if (FadeManager.IsFading)
        {
            return;
        }

        // Ignored during a screen fade so a game cannot be started twice during the transition.
        GetComponentInParent<ModeSelectCube>().StartGameFromGlobalHighscore(seed, highscoreId);
    }

    public void StartGameFromHighscore()
    {
        if (FadeManager.IsFading)
        {
            return;
        }

        GetComponentInParent<ModeSelectCube>().StartGameFromHighscore();
    }

    public void FacebookOn()
    {
        // The connect call is not awaited; the list is rebuilt at once with IsFacebook set.
        if (!FriendsWrapper.IsFacebookConnected)
        {
            FriendsWrapper.FacebookConnect();
        }

        IsFacebook = true;

        StartCoroutine(FadeIn(currentMode, true));
    }

    public void FacebookOff()
    {
        IsFacebook = false;

        StartCoroutine(FadeIn(currentMode, true));
    }
}
