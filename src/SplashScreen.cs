/*
 * Counts first and later launches, prepares an interstitial unless no-ads was bought, then loads
 * the MainMenu scene after 1.5 seconds.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    public GameObject Chartboost;

	private void Start()
    {
        if (PlayerPrefs.GetInt("hasStartedGame", 0) == 0)
        {
            PlayerPrefs.SetInt("hasStartedGame", 1);
            RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".flow.firstLaunch:1|c");
        }
        else
        {
            RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".startedGame:1|c");
        }

        if (PlayerPrefs.GetInt(OFCProduct.EXTRA_NOADS + "_purchased", 0) == 0)
        {
            Instantiate(Chartboost);
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }

        // Invoke finds the method by name, so renaming LoadMainMenu stops the load with no compile
        // error.
        this.Invoke("LoadMainMenu", 1.5f); 
	}

    void LoadMainMenu()
    {
        Application.LoadLevel("MainMenu");
    }
}
