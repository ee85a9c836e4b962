/*
 * Builds a highscore list by cloning a hidden template row for each score. Rows are stacked 55
 * units apart, downward from the template's position. In the global mode, one callback from
 * GlobalHighscores.TryFill lays out the whole list in the order received. In the Facebook mode,
 * the panel waits until FriendsWrapper has loaded friends and then asks for friend scores. It also
 * adds each friend score that arrives through OnNewFriendHighscoreDownloaded, keeping the five
 * highest and re-sorting. Any callback is ignored when the panel is inactive or was re-initialized
 * for another mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighscorePanel : MonoBehaviour
{
    private const float offsetPerEntry = 55f;
    public HighscorePanelEntry Prefab;
    public List<HighscorePanelEntry> Entries;
    public GameObject LoadingIcon;
    private GameMode selectedMode;
    /// <summary>
    /// Chosen in Init. Friend-score events are skipped when this is false.
    /// </summary>
    private bool facebook;

    public void Awake()
    {
        GlobalHighscores.OnNewFriendHighscoreDownloaded += OnFacebookFriendLoaded;
    }

    public void OnDestroy()
    {
        GlobalHighscores.OnNewFriendHighscoreDownloaded -= OnFacebookFriendLoaded;
        // Removing a handler that was never added does nothing, so this is fine even if Init never
        // subscribed.
        FriendsWrapper.OnOFCFriendsLoaded -= OnOFCFriendsLoaded;
    }

    public void Init(GameMode mode, bool isFacebook = false)
    {
        facebook = isFacebook;
        // The template stays hidden, and only the activated clones are visible.
        Prefab.gameObject.SetActive(false);
        selectedMode = mode;
        // The icon stays on until the first result for the selected mode arrives.
        LoadingIcon.SetActive(true);
        if (isFacebook)
        {
            // If friends are already loaded, scores are fetched now. Otherwise OnOFCFriendsLoaded
            // runs once and unsubscribes itself.
            if (FriendsWrapper.OFCFriendInitiated)
                LoadFB();
            else
                FriendsWrapper.OnOFCFriendsLoaded += OnOFCFriendsLoaded;
        }
        else
        {
            GlobalHighscores.TryFill(mode, OnHighscoreLoaded);
        }
    }

    public void OnOFCFriendsLoaded()
    {
        FriendsWrapper.OnOFCFriendsLoaded -= OnOFCFriendsLoaded;
        LoadFB();
    }

    public void LoadFB()
    {
        GlobalHighscores.FillFacebookHighscores(selectedMode, OnHighscoreLoaded);
    }

    public void OnFacebookFriendLoaded(long userId)
    {
        // Both ContainsKey checks come before indexing, so a friend without a score for this mode
        // is skipped instead of throwing.
        if (!facebook || !gameObject.activeSelf || !GlobalHighscores.FacebookHighscores.ContainsKey(userId) || !GlobalHighscores.FacebookHighscores[userId].ContainsKey(selectedMode))
            return;
        OnFacebookFriendHighscoreLoaded(selectedMode, GlobalHighscores.FacebookHighscores[userId][selectedMode]);
    }

    public void OnFacebookFriendHighscoreLoaded(GameMode mode, GlobalHighscores.HighscoreContainer highscore)
    {
        if (!gameObject.activeSelf || mode != selectedMode) return;
        LoadingIcon.SetActive(false);

        GameObject newEntry = (GameObject)Instantiate(Prefab.gameObject);
        HighscorePanelEntry entryBehaviour = newEntry.GetComponent<HighscorePanelEntry>();
        RectTransform rectTransform = newEntry.GetComponent<RectTransform>();
        rectTransform.SetParent(Prefab.transform.parent);
        rectTransform.localScale = Vector2.one;
        rectTransform.localRotation = Quaternion.identity;

        // Rank Count + 1 is provisional. Sort rewrites every rank right after.
        entryBehaviour.Init(Entries.Count + 1, highscore, true);
        Entries.Add(entryBehaviour);
        newEntry.SetActive(true);

        // Among equal lowest scores, the strict comparison removes the earliest in the list.
        // Because the list is sorted and the new row was appended, the older tied row goes. Scores
        // 9, 7, 5, 4, 4 (new) drop the first 4.
        if (Entries.Count > 5) //Keep the 5 highest scores
        {
            HighscorePanelEntry lowestEntry = null;
            foreach (HighscorePanelEntry entry in Entries)
                if (lowestEntry == null || lowestEntry.GetScore() > entry.GetScore())
                    lowestEntry = entry;
            Entries.Remove(lowestEntry);
            Destroy(lowestEntry.gameObject);
        }
        Sort();
    }

    private void Sort()
    {
        Entries.Sort(CompareEntries);
        for (int i = 0; i < Entries.Count; i++)
        {
            HighscorePanelEntry entry = Entries[i];
            // Ranks are rewritten 1-based in sorted order.
            entry.Number.text = string.Empty + (i + 1);
        }
        //Repositions
        Vector3 v = Prefab.GetComponent<RectTransform>().anchoredPosition3D;
        for (int i = 0; i < Entries.Count; i++)
        {
            var entryRect = Entries[i].GetComponent<RectTransform>();
            // Row i sits i * 55 units below the template, so the third row (i = 2) sits 110 units
            // down.
            entryRect.anchoredPosition3D = v + Vector3.down * i * offsetPerEntry;
        }
    }

    /// <summary>
    /// Orders by descending score. Equal scores compare as 0, so List.Sort may place them in either
    /// order.
    /// </summary>
    int CompareEntries(HighscorePanelEntry a, HighscorePanelEntry b)
    {
        float aValue = a.GetScore();
        float bValue = b.GetScore();
        if (aValue > bValue)
            return -1;
        else if (bValue > aValue)
            return 1;
        else
            return 0;
    }

    private void OnHighscoreLoaded(GameMode mode, List<GlobalHighscores.HighscoreContainer> highscores)
    {
        if (!gameObject.activeSelf || mode != selectedMode) return;
        LoadingIcon.SetActive(false);
        Vector3 v = Prefab.GetComponent<RectTransform>().anchoredPosition3D;
        float offset = 0;
        int number = 1;
        foreach (GlobalHighscores.HighscoreContainer container in highscores)
        {
            GameObject newEntry = (GameObject)Instantiate(Prefab.gameObject);
            HighscorePanelEntry entryBehaviour = newEntry.GetComponent<HighscorePanelEntry>();
            RectTransform rectTransform = newEntry.GetComponent<RectTransform>();
            rectTransform.SetParent(Prefab.transform.parent);
            rectTransform.localScale = Vector2.one;
            rectTransform.localRotation = Quaternion.identity;
            // Rows land at offsets 0, 55, 110, and so on, in the order the list arrives, with no
            // sorting or cap.
            rectTransform.anchoredPosition3D = v + Vector3.down * offset;
            offset += offsetPerEntry;

            // The facebook flag is passed on, so the local-player marker is hidden on friend
            // lists.
            entryBehaviour.Init(number, container, facebook);
            number++;
            Entries.Add(entryBehaviour);
            newEntry.SetActive(true);
        }
    }
}
