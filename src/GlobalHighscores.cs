/*
 * Keeps global leaderboards per game mode and friends' best scores, with a PlayerPrefs cache and a
 * ten-minute refresh window per mode. TryFill either rebuilds the list from the cache or stores
 * its callback and asks HighscoreService to download. HighscoresDownloaded is the path back from a
 * download: it builds containers, rewrites the cache with a version stamp, sets the next refresh
 * time and calls the stored callback. Scores travel as integers in hundredths and are divided by
 * 100 when read. Friend scores enter through AddFacebookInfo into a user-to-mode map that
 * FillFacebookHighscores flattens and sorts highest first.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GlobalHighscores {
    
    public delegate void OnHighscoreFilled(GameMode mode, List<HighscoreContainer> highScores);
    /// <summary>
    /// Holds one callback: each TryFill that starts a download replaces it, and
    /// HighscoresDownloaded calls whichever one is stored when the data arrives.
    /// </summary>
    private static OnHighscoreFilled onDownloadFinished;

    public class HighscoreContainer {
        public string Username;
        public long UserId;
        public DateTime Date;
        public double Score;
        public int Seed;
        public long HighscoreId;
    }

    /// <summary>
    /// Keyed by user id, then by game mode; AddFacebookInfo never overwrites, so the first entry
    /// seen for a user and mode stays.
    /// </summary>
    public static Dictionary< long, Dictionary< GameMode, HighscoreContainer>> FacebookHighscores = new Dictionary<long, Dictionary<GameMode, HighscoreContainer>>();
    /// <summary>
    /// TryFill serves the cache while now is before this time; ClearCached resets it to now so the
    /// next online TryFill downloads again.
    /// </summary>
    public static Dictionary<GameMode, DateTime> NextRefreshes = new Dictionary<GameMode, DateTime>();
    public static Dictionary<GameMode, List<HighscoreContainer>> HighscoresPerGameMode = new Dictionary<GameMode, List<HighscoreContainer>>();

    public static event Action<long> OnNewFriendHighscoreDownloaded;
    
    public static void TryFill(GameMode mode, OnHighscoreFilled onFill) {
        // A mode with no entry here counts as due, so the first online call downloads; offline
        // always falls back to the cache whatever the time.
        if (Application.internetReachability == NetworkReachability.NotReachable || (NextRefreshes.ContainsKey(mode) && NextRefreshes[mode] > DateTime.Now)){
            FillFromPlayerPrefs(mode, onFill);
        } else {
            onDownloadFinished = onFill;
            HighscoreService.GetGlobalHighscore(mode);
        }
    }

    public static void ClearCached(GameMode mode) {
        // Deletes slots 0 through 10, covering every slot FillFromPlayerPrefs (1 to 10) and
        // SavePlayerPrefs write.
        for(int i = 0; i < 11; i++) {
            PlayerPrefs.DeleteKey(mode.ToString() + "_globalHighscoreNo" + i);
        }
        NextRefreshes[mode] = DateTime.Now;
    }

    private static void FillFromPlayerPrefs(GameMode mode, OnHighscoreFilled onFill) {
        List<HighscoreContainer> entries = new List<HighscoreContainer>();
        // Reads at most ten slots and stops at the first missing one, marked by the "null"
        // default.
        for (int score_i = 1; score_i < 11; score_i++) {
            string jsonStr = PlayerPrefs.GetString(mode.ToString() + "_globalHighscoreNo" + score_i, "null");
            if (jsonStr == "null")
                break;

            var jObj = JObject.Parse(jsonStr);
            // Entries lacking the version stamp that SavePlayerPrefs writes are skipped, but
            // reading continues with the next slot.
            if (jObj["Version"] == null || jObj.Value<int>("Version") != 9) {
                continue;
            }
            HighscoreContainer cont = new HighscoreContainer() {
                UserId = jObj.Value<long>("UserId"),
                Date = DateTime.Parse(jObj.Value<string>("Date")),
                Score = jObj.Value<double>("Score") / 100d,
                Seed = jObj.Value<int>("Seed"),
                HighscoreId = jObj.Value<long>("HighscoreId"),
                Username = jObj.Value<string>("Username")
            };
            entries.Add(cont);
        }
        onFill(mode, entries);
    }
   
    public static void HighscoresDownloaded(GameMode mode, JArray jArray) {
        List<HighscoreContainer> entries = new List<HighscoreContainer>();
        foreach(JToken jToken in jArray) {
            HighscoreContainer cont = new HighscoreContainer() {
                    UserId = jToken.Value<long>("UserId"),
                    Score = jToken.Value<double>("Score") / 100d,
                    Date = DateTime.Parse(jToken.Value<string>("Date")),
                    Seed = jToken.Value<int>("Seed"),
                    HighscoreId = jToken.Value<long>("HighscoreId"),
                    Username = jToken.Value<string>("Username")
            };   
            entries.Add(cont);
        }
        // Keeps the latest downloaded list in memory, replacing any earlier one for this mode.
        HighscoresPerGameMode[mode] = entries;
        // The cache is written before the callback runs, so a TryFill made from inside the
        // callback already sees the new refresh time.
        SavePlayerPrefs(mode, jArray);
        if (onDownloadFinished != null) {
            onDownloadFinished(mode, entries);
        }
    }

    private static void SavePlayerPrefs(GameMode mode, JArray jArray) {
        Debug.Log(mode);
        // A shorter list than the cached one leaves no old entries behind it.
        ClearCached(mode);
        int index = 1;
        foreach (JToken jToken in jArray) {
            // Stamps the token inside the caller's array as well as the saved string.
            jToken["Version"] = 9;
            PlayerPrefs.SetString(mode.ToString() + "_globalHighscoreNo" + index, jToken.ToString());
            index++;
        }
        // Opens the ten-minute window in which TryFill reads the cache instead of downloading.
        NextRefreshes[mode] = DateTime.Now.AddMinutes(10);
    }

    public static void AddFacebookInfo(JObject jObj) {
        // Stays 0 when the array is empty, so the event then receives 0; otherwise it carries the
        // last entry's user id.
        long userId = 0;

        foreach (JToken jToken in jObj.Value<JArray>("Highscore")) {
            userId = jToken.Value<long>("UserId"); 
            if (!FacebookHighscores.ContainsKey(userId)) {
                FacebookHighscores.Add(userId , new Dictionary<GameMode, HighscoreContainer>());
            }

            // The name comes from FriendsWrapper by id, not from the JSON.
            string username = FriendsWrapper.GetUsernameFromId(userId);

            HighscoreContainer container = new HighscoreContainer() {
                UserId = userId,
                Score = jToken.Value<double>("Score") / 100d,
                Date = DateTime.Parse(jToken.Value<string>("Date")),
                Seed = jToken.Value<int>("Seed"),
                HighscoreId = jToken.Value<long>("HighscoreId"),
                Username = username
            };
            // The mode arrives as its integer enum value and is cast back.
            GameMode mode = (GameMode)jToken.Value<int>("GameMode");
            if (!FacebookHighscores[userId].ContainsKey(mode)) {
                FacebookHighscores[userId].Add(mode, container);
            }
        }

        if (OnNewFriendHighscoreDownloaded != null) {
            OnNewFriendHighscoreDownloaded(userId);
        }
    }

    /// <summary>
    /// Fills generic highscores with Pre-Filled Facebook highscores
    /// </summary>
    public static void FillFacebookHighscores(GameMode mode, OnHighscoreFilled onHighscoreLoaded) {
        List<HighscoreContainer> entries = new List<HighscoreContainer>();
        foreach(Dictionary<GameMode, HighscoreContainer> users in FacebookHighscores.Values) {
            // Each player has their saved highscores per game as a dictionary.
            if (!users.ContainsKey(mode)) {
                continue;
            }
            entries.Add(users[mode]);
        }
        // Orders the flattened entries highest score first via CompareEntries; users without a
        // score in this mode add nothing.
        Sort(entries);

        onHighscoreLoaded(mode, entries);
    }

    private static void Sort(List<HighscoreContainer> entries) {
        entries.Sort(CompareEntries);
    }

    /// <summary>
    /// Returns -1 when a ranks above b, giving descending order; e.g. 5.2 against 3.1 gives -1, and
    /// equal scores give 0.
    /// </summary>
    private static int CompareEntries(HighscoreContainer a, HighscoreContainer b) {
        double aScore = a.Score;
        double bScore = b.Score;
        if (aScore > bScore) {
            return -1;
        } else if (bScore > aScore) {
            return 1;
        }
        return 0;
    }
}
