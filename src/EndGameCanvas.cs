/*
 * Shows the end-of-run screen. Open fills the localized labels, sends a death-type counter,
 * activates the canvas and starts a coroutine that counts the displayed time up from zero. Retry
 * reloads the current scene and ReturnToMainMenu loads MainMenu. The shared isInteracted flag lets
 * only the first of those two act. A static retry count survives those reloads and is sent and
 * reset when the player goes to the menu or the app loses focus.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndGameCanvas : MonoBehaviour
{
    /// <summary>
    /// Static, so the count keeps growing across the scene reloads that Retry triggers.
    /// </summary>
    private static int retries = 0;
    public Text DescriptionText;
    public Text TimeText;
    public Text SurvivalTimeText;
    public Text ReturnText;
    public Text RetryText;
    private bool isInteracted;

    public void Open(string deathString, float score, bool newRecord)
    {
        int unused;
        string ds = deathString;
        // Drops one trailing digit for the metric name only, so "abc12" becomes "abc1". The string
        // must be non-empty for the last-character lookup.
        ds = int.TryParse(ds[ds.Length - 1].ToString(), out unused) ? ds.Remove(deathString.Length - 1) : ds;
        RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".deathTypes." + ds + ":1|c");
        
        ReturnText.text = LocalizationManager.GetString("return");
        RetryText.text = LocalizationManager.GetString(
            GameSettings.CurrentMode == GameMode.Tutorial ? "continue" : "retry");

        // Activated before StartCoroutine, because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        // The localization key is the full deathString, with any trailing digit left on.
        DescriptionText.text = LocalizationManager.GetString(deathString);

        StartCoroutine(CountUpScore(score, newRecord));

        // The coroutine may later replace this label with "new_record" once the count-up ends.
        SurvivalTimeText.text = LocalizationManager.GetString("survival_time");
    }

    IEnumerator CountUpScore(float score, bool newRecord)
    {
        var t = 0f;
        while (t < 1f)
        {
            // At 1.8 per second the count-up lasts about 0.56 s, and Lerp clamps t. For a score of
            // 10, t = 0.5 shows 5, and the final pass shows 10.
            t += Time.deltaTime * 1.8f;
            var curScore = Math.Round(Mathf.Lerp(0, score, t), 2);
            TimeText.text = curScore + string.Empty;

            yield return null;
        }

        if (newRecord)
        {
            TimeText.transform.parent.GetComponent<Animator>().Play("Highlighted");
            SurvivalTimeText.text = LocalizationManager.GetString("new_record");
        }
    }

    public void Retry()
    {
        // Blocks a second button press while the fade-out runs, so one click counts as one retry.
        if (isInteracted)
        {
            return;
        }
        isInteracted = true;
        retries++;
        GetComponent<Animator>().SetTrigger("out");
        Game.FadeOutAndLoad(Application.loadedLevelName);
    }

    public void ReturnToMainMenu()
    {
        if (isInteracted)
        {
            return;
        }
        isInteracted = true;
        LogRetries();
        GetComponent<Animator>().SetTrigger("out");
        Game.FadeOutAndLoad("MainMenu");
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            return;
        }
        // Only losing focus sends the count, and LogRetries zeroes it, so a later send does not
        // repeat the earlier retries.
        LogRetries();
    }

    private void LogRetries() {
        RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".retries." + GameSettings.CurrentMode + ":" + retries + "|ms");
        retries = 0;
    }
}
