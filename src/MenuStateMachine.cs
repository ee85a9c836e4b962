/*
 * Drives the main menu by switching which group of scene objects is active, with one group for
 * each MenuState. Start hides every group and shows either the intro or the mode-select group,
 * chosen by the static StartFromModeSelect flag. SetState then swaps groups, and
 * ChangeStateDelayed calls it from a coroutine after one frame plus the delay set by
 * SetChangeDelay. PlayerPrefs flags decide which first-time prompts appear. MaybeShowAds shows at
 * most one interstitial per menu instance, and none once the no-ads product is bought; focus
 * changes then log whether the app was left within ten seconds of that ad.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class MenuStateMachine : MonoBehaviour
{
    public Texture2D VariablePlayerShading;
    public Texture2D BasePlayerShading;

    public GameObject[] IntroObjects;
    public GameObject[] ModeSelectObjects;
    public GameObject[] SettingsObjects;
    public GameObject[] ApparelObjects;
    public GameObject[] CreditsObjects;
    /// <summary>
    /// The group now shown. Start assigns it, and SetState hides exactly this array before choosing
    /// the next one.
    /// </summary>
    private GameObject[] currentObjects;

    public int Version;

    /// <summary>
    /// Static, so a value set before the menu scene loads decides in Start which group appears
    /// first.
    /// </summary>
    public static bool StartFromModeSelect;

    public SettingsPanel SettingsPanel;
    /// <summary>
    /// Per instance, so a fresh load of the menu scene can show another ad.
    /// </summary>
    private bool hasShownAds = false;

    public GameObject TurnOffAdsButton;

    public GameObject SetUsernamePrompt, SelectGameModePrompt, ApparelPrompt;

    /// <summary>
    /// Set while a delayed change is pending; ChangeStateDelayed drops further requests until it
    /// clears.
    /// </summary>
    private bool isChangingState;
    /// <summary>
    /// Read only when the coroutine resumes after one frame, so SetChangeDelay called in the same
    /// frame still takes effect.
    /// </summary>
    private float curDelay;

    /// <summary>
    /// Starts far in the past so the ten-second check in OnApplicationFocus fails before any ad is
    /// shown: at Time.time 0, -100 &gt; -10 is false.
    /// </summary>
    private float adShownTime = -100f;

    private void Awake()
    {
        FadeManager.FadeIn(1f);
        OFCStoreWrapper.Init();
        // Caps the frame delta Unity reports, so time-based fades advance by at most 0.3 s after a
        // stall.
        Time.maximumDeltaTime = 0.3f;
        FriendsWrapper.Init();

        if (PlayerPrefs.GetInt("userNameSet", 0) == 0)
        {
            SetUsernamePrompt.SetActive(true);
        }

        if (PlayerPrefs.GetInt("tutorialDone", 0) != 0 && PlayerPrefs.GetInt("lookedAtApparel", 0) == 0)
        {
            ApparelPrompt.SetActive(true);
        }
    }

    private void Start()
    {
        // Resets the variable texture to the base pixels each time the menu starts; Apply uploads
        // the change to the GPU.
        VariablePlayerShading.SetPixels(BasePlayerShading.GetPixels());
        VariablePlayerShading.Apply();

        Game.InitAllSingletons();
        Time.timeScale = 1f;
        SettingsPanel.SetLitMaterials();

        // Ads are shown on this path only because returning straight to mode select skips
        // SetState, which would otherwise call MaybeShowAds.
        currentObjects = StartFromModeSelect ? ModeSelectObjects : IntroObjects;
        if (StartFromModeSelect)
        {
            MaybeShowAds();
        }
        
        // Every group is hidden first and the chosen one is enabled last; because currentObjects
        // is one of these arrays, only that group is left active.
        foreach (var item in ModeSelectObjects)
        {
            item.SetActive(false);
        }
        foreach (var item in SettingsObjects)
        {
            item.SetActive(false);
        }
        foreach (var item in IntroObjects)
        {
            item.SetActive(false);
        }
        foreach (var item in ApparelObjects)
        {
            item.SetActive(false);
        }
        foreach (var item in CreditsObjects)
        {
            item.SetActive(false);
        }
        foreach (var item in currentObjects)
        {
            item.SetActive(true);
        }
        MusicManagerPlus.StartMusic("Menu");
    }

    /// <summary>
    /// An unmatched state falls to default, leaves currentObjects as it was, and so shows the same
    /// group again.
    /// </summary>
    public void SetState(MenuState state)
    {
        foreach (var item in currentObjects)
        {
            item.SetActive(false);
        }
        switch (state)
        {
            case MenuState.Intro:
                currentObjects = IntroObjects;
                break;
            case MenuState.ModeSelect:
                currentObjects = ModeSelectObjects;
                break;
            case MenuState.Settings:
                currentObjects = SettingsObjects;
                break;
            case MenuState.Apparel:
                currentObjects = ApparelObjects;
                break;
            case MenuState.Credits:
                currentObjects = CreditsObjects;
                break;
            default:
                break;
        }
        foreach (var item in currentObjects)
        {
            item.SetActive(true);
        }

        // Ads and the game-mode prompt come only after the tutorial is done, and the prompt only
        // until a special mode has been started.
        if (state == MenuState.ModeSelect && PlayerPrefs.GetInt("tutorialDone", 0) != 0)
        {
            MaybeShowAds();
            if (PlayerPrefs.GetInt("hasStartedSpecialMode", 0) == 0)
            {
                SelectGameModePrompt.SetActive(true);
            }
        }

        // Both prompts are set explicitly on every return to the intro, so a prompt whose flag has
        // since been set is hidden again.
        if (state == MenuState.Intro)
        {
            if (PlayerPrefs.GetInt("tutorialDone", 0) != 0 && PlayerPrefs.GetInt("lookedAtApparel", 0) == 0)
            {
                ApparelPrompt.SetActive(true);
            }
            else
            {
                ApparelPrompt.SetActive(false);
            }

            if (PlayerPrefs.GetInt("userNameSet", 0) == 0)
            {
                SetUsernamePrompt.SetActive(true);
            }
            else
            {
                SetUsernamePrompt.SetActive(false);
            }
        }
        if (state == MenuState.Apparel)
        {
            if (PlayerPrefs.GetInt("lookedAtApparel", 0) == 0)
            {
                // The flow counter fires only on the first visit; setting lookedAtApparel below
                // switches later visits to the plain counter and hides the apparel prompt on the
                // intro.
                RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".flow.enteredCustomizeMenu:1|c");
            }
            else
            {
                RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".enteredCustomizeMenu:1|c");
            }
            PlayerPrefs.SetInt("lookedAtApparel", 1);
        }
    }

    public void MaybeShowAds()
    {
        if (!hasShownAds && PlayerPrefs.GetInt(OFCProduct.EXTRA_NOADS + "_purchased", 0) == 0)
        {
            adShownTime = Time.time;

            hasShownAds = true;

            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);

            // The remove-ads button appears only together with an ad; OnAdsRemoved hides it again.
            TurnOffAdsButton.SetActive(true);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            TimeTier.SessionStarted();
        }
        else
        {
            // Example: ad shown at 50 s and focus lost at 58 s gives 50 > 48, so the close is
            // counted as closedAfterAd.
            if (adShownTime > Time.time - 10)
            {
                RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".sessionEnds." + TimeTier.GetTimeTier() + ".closedAfterAd:1|c");
            }
            else
            {
                RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".sessionEnds." + TimeTier.GetTimeTier() + ".closedFromMenu:1|c");
            }
        }
    }

    public void SetChangeDelay(float time)
    {
        curDelay = time;
    }
    
    /// <summary>
    /// Takes an int so it can be called with a plain number; the value is cast straight to
    /// MenuState, and a call while a change is pending is dropped, not queued.
    /// </summary>
    public void ChangeStateDelayed(int stateIndex)
    {
        MenuState state = (MenuState)stateIndex;
        if (isChangingState)
        {
            return;
        }
        isChangingState = true;
        StartCoroutine(WaitForStateChange(state));
    }

    private IEnumerator WaitForStateChange(MenuState state)
    {
        // Waiting one frame first lets the click that triggered the change finish before the
        // groups are swapped.
        yield return null;
        yield return new WaitForSeconds(curDelay);
        this.SetState(state);
        this.isChangingState = false;
    }

    public void RemoveAds()
    {
        OFCStoreWrapper.PurchaseItem(OFCProduct.EXTRA_NOADS, OnAdsRemoved);
    }

    /// <summary>
    /// On failure nothing changes; on success the stored flag stops MaybeShowAds and the splash
    /// screen's ad setup from then on.
    /// </summary>
    void OnAdsRemoved(OFCProduct product, bool success)
    {
        if (!success)
            return;

        PlayerPrefs.SetInt(OFCProduct.EXTRA_NOADS + "_purchased", 1);
        TurnOffAdsButton.SetActive(false);
    }
}
