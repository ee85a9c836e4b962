/*
 * Shows the tutorial panel for the current platform and forwards input to it. The tutorial ends in
 * one of two ways. LoadNext reloads MainScene in PlayAfterDone mode. Player death makes the canvas
 * hide itself and switch mode in place with a new random seed.
 */
using Thinksquirrel.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCanvas : MonoBehaviour
{
	public TutorialPlatformPanel MobilePanel;
	public TutorialPlatformPanel PcPanel;
	
	private TutorialPlatformPanel curPanel;

	private void Start(){
		Game.Instance.Input.RegisterTutorialCanvas(this);

		MobilePanel.gameObject.SetActive(false);
		PcPanel.gameObject.SetActive(false);

		if(Application.isMobilePlatform)
			curPanel = MobilePanel;
		else
			curPanel = PcPanel;

		curPanel.gameObject.SetActive(true);
	}

	public void JumpInput(){
		curPanel.JumpInput();
	}

	public void StopJumpInput(){
		curPanel.StopJumpInput();
	}

	public void FlipInput(){
		curPanel.FlipInput();
	}

	public void LoadNext(){
		// The counter is sent only the first time the tutorial is finished.
		if(PlayerPrefs.GetInt("tutorialDone",0) == 0)
			RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".flow.tutorialDone:1|c");

		PlayerPrefs.SetInt("tutorialDone", 1);
		GameSettings.SetMode(PlayAfterDone);
		Game.FadeOutAndLoad("MainScene");
	}

	public void Update(){
		if(Game.player.isDead){
			gameObject.SetActive(false);
			PlayerPrefs.SetInt("tutorialDone", 1);
			// MaxCameraDistance is saved before SetMode and written back after it.
			int maxCameraDistance = GameSettings.MaxCameraDistance;
			Game.Seed = Random.Range(0, 31415926);
			GameSettings.SetMode(PlayAfterDone);
			GameSettings.MaxCameraDistance = maxCameraDistance;
		}
	}

	public static GameMode PlayAfterDone;	
}
