/*
 * Browses game modes by turning a four-faced cube whose faces are ModeSelectCanvas instances.
 * Start builds the ordered mode list from the GameMode enum. Some modes are moved to fixed places,
 * secret modes are added only when every matching achievement flag is set, and the last selected
 * index is restored. ScrollLeft and ScrollRight step the face index, which wraps over 0..3, and
 * the mode index, which wraps over the list. Scroll then turns the cube ±90° while the next face
 * fades in and the current one fades out. StartGame fades the screen, picks the mode and seed,
 * then loads the main scene asynchronously; isScrolling blocks overlapping scrolls and further
 * scrolling once a start begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ModeSelectCube : MonoBehaviour
{
    public Canvas canvas;

    /// <summary>
    /// TargetTransform holds the accumulated goal rotation; CubeTransform is interpolated toward it
    /// during Scroll.
    /// </summary>
    public Transform CubeTransform, TargetTransform;
    public AnimationCurve curve;

    public ModeSelectCanvas[] Canvases;

    public RectTransform DeathImageBase,AchievementBase;

    List<Image> deathImages;

    public List<Image> achievementImages;

    /// <summary>
    /// DoStartGame also sets this flag and never clears it, so no scroll can begin once a game
    /// start begins.
    /// </summary>
    bool isScrolling;

    float degreesToTurn;

    /// <summary>
    /// Face index 0..3, kept separate from currentModeIndex because there are more modes than
    /// faces.
    /// </summary>
    int currentIndex = 0;

    int nextIndex;

    List<GameMode> gameModes;

    int currentModeIndex;

    private GameMode selectedMode;

    private MenuSoundTrigger soundTrigger;

    private bool started = false;

    public GameObject PlayButton;

    /// <summary>
    /// Starting any mode outside this set records hasStartedSpecialMode, which stops
    /// MenuStateMachine's game-mode prompt.
    /// </summary>
    private readonly GameMode[] basicModes = new GameMode[] { GameMode.Easy, GameMode.Hard, GameMode.Medium, GameMode.Tutorial };

    public GameObject PurchaseButton;

    /// <summary>
    /// Static and shared: faces read it in FadeIn and ToggleHighscoreLocalText reads it for its
    /// label.
    /// </summary>
    public static bool ShowingHighscores;

    void Start()
    {
        GhostPlayer.ViewMode = false;

        Debug.Log("Start");
        gameModes = new List<GameMode>();
        // These modes are left out of the enum pass and some are added back at fixed places below:
        // Doom right after Nightmare, DontTouchGround at the end, Tutorial last once the tutorial
        // is done.
        var nonModes = new GameMode[]
        {
            GameMode.None,
            GameMode.SecretA,
            GameMode.SecretB,
            GameMode.SecretC,
            GameMode.Doom,
            GameMode.DontTouchGround,
            GameMode.Tutorial
        };
        foreach (GameMode mode in System.Enum.GetValues(typeof(GameMode)))
        {
            if (nonModes.Contains(mode))
            {
                continue;
            }
            gameModes.Add(mode);
        }
        gameModes.Insert(gameModes.IndexOf(GameMode.Nightmare) + 1, GameMode.Doom);
        gameModes.Add(GameMode.DontTouchGround);

        if (PlayerPrefs.GetInt("tutorialDone") > 0)
        {
            gameModes.Add(GameMode.Tutorial);
        }

        // Must run after Doom is inserted, because SecretA is placed right after Doom.
        CheckSecretModes();

        // Only face 0 starts visible, matching currentIndex 0.
        for (int i = 1; i < Canvases.Length; i++)
        {
            Canvases[i].gameObject.SetActive(false);
        }

        // Aligns the target with the cube so the first Rotate in Scroll turns from the current
        // pose.
        TargetTransform.rotation = CubeTransform.rotation;

        soundTrigger = FindObjectOfType<MenuSoundTrigger>();

        // The saved value is an index into the list as built here; Scroll stores it on every turn.
        currentModeIndex = PlayerPrefs.GetInt("lastSelectedMode", 0);
        
        GameDescription.SetDescription(gameModes[currentModeIndex]);
        Canvases[currentIndex].SetAchievementImages(gameModes[currentModeIndex]);
        Canvases[currentIndex].SetHighscorePanel(ShowingHighscores);
        StartCoroutine(Canvases[currentIndex].FadeIn(gameModes[currentModeIndex]));

        SetPurchaseInfo();

        started = true;
    }

    void OnEnable()
    {
        if (started)
        {
            SetPurchaseInfo();
        }
    }

    void CheckSecretModes()
    {
        // With N death names, N - 1 clones plus the template give N images; only indices 1..N-2
        // are checked, so with 5 names images 1, 2 and 3 decide allAchieved.
        string[] deathNames = System.Enum.GetNames(typeof(DeathAchievements));

        deathImages = new List<Image>();
        deathImages.Add(DeathImageBase.GetComponent<Image>());

        for (int i = 0; i < deathNames.Length - 1; i++)
        {
            var copy = (RectTransform)Instantiate(DeathImageBase);
            copy.SetParent(DeathImageBase.parent);
            copy.anchoredPosition3D = Vector3.zero;
            copy.localEulerAngles = Vector3.zero;
            copy.localScale = Vector3.one;

            deathImages.Add(copy.GetComponent<Image>());
        }
        foreach (var image in deathImages)
        {
            image.color = Color.clear;
        }

        bool allAchieved = true;

        for (int i = 1; i < deathNames.Length - 1; i++)
        {
            if (PlayerPrefs.GetInt("death_" + deathNames[i], 0) > 0)
            {
                deathImages[i].color = new Color(1f, 1f, 1f, 0.7f);
            }
            else
            {
                allAchieved = false;
            }
        }

        if (allAchieved)
        {
            // SecretA appears right after Doom only when every checked death flag is set.
            gameModes.Insert(gameModes.IndexOf(GameMode.Doom) + 1, GameMode.SecretA);
        }

        string[] uniqueNames = System.Enum.GetNames(typeof(UniqueNodeID));

        achievementImages = new List<Image>();
        achievementImages.Add(AchievementBase.GetComponent<Image>());

        // With M unique names, M - 2 clones plus the template give M - 1 images, and indices
        // 1..M-2 are checked against base_unique_node_ keys.
        for (int i = 0; i < uniqueNames.Length - 2; i++)
        {
            var copy = (RectTransform)Instantiate(AchievementBase);
            copy.SetParent(AchievementBase.parent);
            copy.anchoredPosition3D = Vector3.zero;
            copy.localEulerAngles = Vector3.zero;
            copy.localScale = Vector3.one;

            achievementImages.Add(copy.GetComponent<Image>());
        }
        foreach (var image in achievementImages)
        {
            image.color = Color.clear;
        }

        allAchieved = true;

        for (int i = 1; i < uniqueNames.Length - 1; i++)
        {
            if (PlayerPrefs.GetInt("base_unique_node_" + uniqueNames[i], 0) > 0)
            {
                achievementImages[i].color = new Color(1f, 1f, 1f, 0.7f);
            }
            else
            {
                allAchieved = false;
            }
        }

        if (allAchieved)
        {
            // Inserting at FeverDream's index puts SecretB just before FeverDream.
            gameModes.Insert(gameModes.IndexOf(GameMode.FeverDream), GameMode.SecretB);
        }
    }

    void SetPurchaseInfo()
    {
        // For an unowned mode, ViewMode is set, the play button moves 83 units right to make room
        // for the purchase button, and it is labelled "view".
        if (!OFCStoreWrapper.OwnsGameMode(gameModes[currentModeIndex]))
        {
            GhostPlayer.ViewMode = true;
            var text = PlayButton.GetComponentInChildren<Text>();

            var rectTrans = PlayButton.GetComponent<RectTransform>();

            rectTrans.anchoredPosition = new Vector2(83f, rectTrans.anchoredPosition.y);

            text.text = LocalizationManager.GetString("view");
            PurchaseButton.SetActive(true);
        }
        else
        {
            GhostPlayer.ViewMode = false;

            PurchaseButton.SetActive(false);

            var rectTrans = PlayButton.GetComponent<RectTransform>();
            rectTrans.anchoredPosition = new Vector2(0f, rectTrans.anchoredPosition.y);

            var text = PlayButton.GetComponentInChildren<Text>();
            text.text = LocalizationManager.GetString("play");
        }
    }

    /// <summary>
    /// Assumes exactly four faces, one for each 90° turn; steps of one wrap 4 to 0 and -1 to 3.
    /// </summary>
    int WrapCanvasIndex(int i)
    {
        if (i > 3)
        {
            return 0;
        }
        if (i < 0)
        {
            return 3;
        }
        return i;
    }

    /// <summary>
    /// Handles only one-step moves: Count wraps to 0 and -1 to the last mode.
    /// </summary>
    int WrapModeIndex(int i)
    {
        if (i >= gameModes.Count)
        {
            return 0;
        }
        if (i < 0)
        {
            return gameModes.Count - 1;
        }
        return i;
    }

    public void ScrollLeft()
    {
        if (isScrolling) { return; }

        // The swipe sound is named opposite to the method; turning +90° shows the next face and
        // the next mode.
        soundTrigger.SwipeRight();

        isScrolling = true;
        degreesToTurn = 90;
        nextIndex = WrapCanvasIndex(currentIndex + 1);

        currentModeIndex = WrapModeIndex(currentModeIndex + 1);

        StartCoroutine(Scroll());
    }

    IEnumerator Scroll()
    {
        // The mode is saved and described before the next face fades in, so its text and purchase
        // state are ready at once.
        PlayerPrefs.SetInt("lastSelectedMode", currentModeIndex);
        GameDescription.SetDescription(gameModes[currentModeIndex]);

        Canvases[nextIndex].gameObject.SetActive(true);

        // The target is rotated by the step, so rapid turns build on the last goal rather than on
        // the cube's mid-turn pose.
        TargetTransform.Rotate(0, degreesToTurn, 0);
        var startQuaternion = CubeTransform.rotation;

        SetPurchaseInfo();

        StartCoroutine(Canvases[nextIndex].FadeIn(gameModes[currentModeIndex], ShowingHighscores));
        StartCoroutine(Canvases[currentIndex].FadeOut());

        var wobble = CubeTransform.GetComponent<Wobble>();

        var originalWobbleSpeed = wobble.val;

        var t = 0f;
        while (t < 1)
        {
            // PingPong(t * 2, 1) peaks at t = 0.5, so wobble rises to 8x and returns; at t = 0.25
            // it is 4.5x the original.
            wobble.val = Mathf.Lerp(originalWobbleSpeed, originalWobbleSpeed * 8f, Mathf.PingPong(t * 2f, 1));
            // At speed 2.89 the turn lasts about 0.35 s; Quaternion.Lerp clamps the curve value to
            // 0..1.
            t += Time.deltaTime * 2.89f;
            CubeTransform.rotation = Quaternion.Lerp(startQuaternion, TargetTransform.rotation, curve.Evaluate(t));
            yield return null;
        }

        wobble.val = originalWobbleSpeed;

        // The old face is hidden only after the turn, then becomes the next face's predecessor by
        // updating currentIndex.
        Canvases[currentIndex].gameObject.SetActive(false);

        currentIndex = nextIndex;

        isScrolling = false;
    }

    public void ToggleGlobalhighscores()
    {
        ShowingHighscores = !ShowingHighscores;
        Canvases[currentIndex].SetHighscorePanel(ShowingHighscores);
    }

    public void StartGameFromHighscore()
    {
        // -1000 means no stored seed, which DoStartGame turns into a random seed.
        var seed = PlayerPrefs.GetInt(gameModes[currentModeIndex] + "_highscoreSeed", -1000);
        Debug.Log(seed);
        StartGame(seed);
    }

    public void StartGameFromGlobalHighscore(int seed, long highscoreId)
    {
        HighscoreService.DownloadGhost(highscoreId);
        // Records which mode the downloaded ghost belongs to before the game starts.
        GhostPlayer.TempRecordingGameMode = gameModes[currentModeIndex];

        StartGame(seed);
    }

    public void StartGame(int seed = -1000)
    {
        StartCoroutine(DoStartGame(seed));
    }

    IEnumerator DoStartGame(int seed)
    {
        isScrolling = true;

        // The 2.08 s wait slightly outlasts the 2 s fade, so the scene load starts on a black
        // screen.
        yield return new WaitForSeconds(0.3f);

        FadeManager.FadeOut(2f, true);

        yield return new WaitForSeconds(2.08f);

        // Until the tutorial is done a real game runs the tutorial first, with the chosen mode
        // queued in PlayAfterDone; view mode skips this.
        if (PlayerPrefs.GetInt("tutorialDone", 0) < 1 && !GhostPlayer.ViewMode)
        {
            TutorialCanvas.PlayAfterDone = gameModes[currentModeIndex];
            GameSettings.SetMode(GameMode.Tutorial);
        }
        else
        {
            TutorialCanvas.PlayAfterDone = GameMode.Easy;
            GameSettings.SetMode(gameModes[currentModeIndex]);
        }

        if (GhostPlayer.ViewMode)
        {
            // With no seed given, view mode replays the bundled demo recording, whose JSON
            // supplies both the seed and the ghost.
            if (seed < 0)
            {
                string ghostFile = OFCIO.GetDemoRecording(gameModes[currentModeIndex].ToString());

                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(ghostFile);

                Game.Seed = jo.Value<int>("seed");
                GhostPlayer.OnGhostFileLoaded(ghostFile, false);
                GhostPlayer.TempRecordingGameMode = gameModes[currentModeIndex];
            }
            else
            {
                Game.Seed = seed;
            }
        }
        else
        {
            // Random.Range with ints excludes the upper bound, giving seeds 0..31415925.
            Game.Seed = (seed < 0) ? Random.Range(0, 31415926) : seed;

            if (!basicModes.Contains(gameModes[currentModeIndex]))
            {
                PlayerPrefs.SetInt("hasStartedSpecialMode", 1);
            }

            RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".startedGameModeFromMainMenu." + gameModes[currentModeIndex] + ":1|c");
        }

        Application.LoadLevelAsync("MainScene");
    }

    public void ScrollRight()
    {
        if (isScrolling) { return; }

        soundTrigger.SwipeLeft();

        isScrolling = true;
        degreesToTurn = -90;
        nextIndex = WrapCanvasIndex(currentIndex - 1);

        currentModeIndex = WrapModeIndex(currentModeIndex - 1);

        StartCoroutine(Scroll());
    }

    public void OnBtnPurchase()
    {
        OFCProduct item = OFCStoreWrapper.GameModeToProduct(gameModes[currentModeIndex]);
        Debug.Log(item);
        OFCStoreWrapper.PurchaseItem(item, OnGameModePurchased);
    }

    public void OnGameModePurchased(OFCProduct product, bool success)
    {
        if (!success)
        {
            Debug.Log("ERROR");
            return;
        }
        // On success the purchase is logged and the buttons refreshed, so the play button returns
        // to "play" for the now-owned mode.
        RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".modesPurchasedMenu." + OFCStoreWrapper.ProductToGameMode(product) + ":1|c");
        GameMode newUnlockMode = OFCStoreWrapper.ProductToGameMode(product);
        SetPurchaseInfo();
    }
}
