/*
 * Holds the player's best score per mode in memory, loaded from PlayerPrefs integers stored in
 * hundredths, and records every finished run. Init reloads those values, then asks the server for
 * the user's score when authenticated or tells the auth wizard to ask after login. Set raises the
 * best when beaten, clears that mode's global cache so the next list downloads fresh, and always
 * updates play count, total and average.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LocalHighscores {
    
    public static Dictionary<GameMode, double> HighScores;
    private static DateTime nextInitTime;

    /// <summary>
    /// True until ten minutes after the last Init; before any Init the field holds
    /// DateTime.MinValue, so it is false.
    /// </summary>
    public static bool isInitiated { get { return DateTime.Now < nextInitTime; } }

    public static void Init() {
        if (HighScores != null) {
            HighScores.Clear();
        } else {
            HighScores = new Dictionary<GameMode, double>();
        }

        foreach (GameMode mode in Enum.GetValues(typeof(GameMode))) {
            if(mode == GameMode.None) {
                continue;
            }
            // Same key as Set writes; a mode never played reads 0.
            int localScore = PlayerPrefs.GetInt(mode.ToString() + "_survivalTime_" + 9, 0);
            HighScores.Add(mode, localScore / 100d);
        }

        // Get local highscore (data will Not come from the PlayerPrefs!!!)
        if (OFCAuthWizard.Instance.IsAuthenticated) {
            HighscoreService.GetLocalUserHighscore(GameMode.None);
        } else {
            OFCAuthWizard.Instance.GetLocalUserHighscoreOnAuth = true;
        }

        nextInitTime = DateTime.Now.AddMinutes(10);
    }
    
    public static bool Set(GameMode mode, double score) {
        bool set = false;
        // Modes with a negative enum value skip the best-score check but still count towards plays
        // and totals.
        if ( ((int)mode) > -1){
            if ( HighScores[mode] < score) {
                GlobalHighscores.ClearCached(mode);
                HighScores[mode] = score;
                PlayerPrefs.SetInt(mode.ToString() + "_survivalTime_" + 9, (int)(score*100));
                Debug.Log("Reached new highscore: " + score);
                set = true;
            }
        }

        int totalPlays = PlayerPrefs.GetInt(mode.ToString()+"_totalPlays", 0);
        totalPlays++;
        PlayerPrefs.SetInt(mode.ToString() + "_totalPlays", totalPlays);


        int totalScore = PlayerPrefs.GetInt(mode.ToString() + "_totalScore", 0);
        // Score in hundredths, floored: 12.345 adds 1234.
        totalScore += Mathf.FloorToInt((float)score*100f);
        PlayerPrefs.SetInt(mode.ToString() + "_totalScore", totalScore);
        // Integer division, e.g. total 5000 over 4 plays gives 1250.
        int avgScore = totalScore / totalPlays;
        PlayerPrefs.SetInt(mode.ToString() + "_avgScore", avgScore);
        
        return set;
    }

    public static double Get(GameMode mode) {
        // The Dictionary indexer throws for a mode Init did not load, such as None.
        return HighScores[mode];
    }
}
