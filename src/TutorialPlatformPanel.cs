/*
 * Drives the tutorial tips through the states Start, JumpLong, JumpSeveralTimes, Flip, FlipAirborn
 * and End. Jump releases and flip presses forwarded by TutorialCanvas advance them. Button glows
 * turn white on input and fade back each frame. Reaching End makes the game harder after two
 * seconds.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Thinksquirrel.Utilities;
using UnityEngine.UI;

public class TutorialPlatformPanel : MonoBehaviour
{
	public List<Graphic> JumpGlows;
	public List<Graphic> FlipGlows;
	public CanvasGroup JumpCanvasGroup;
	public CanvasGroup FlipCanvasGroup;
	public Color FadedColor;

	public Text TipsText;
	
	private int jumps;
	private int totalJumps;
	private int airbornJumps;
	private int flips;
	private int airbornFlips;
	private bool isJumping;
	
	private TutorialState curState;
	private bool isPC;
	private float jumpTime;

	private void Start () {
		isPC = !Application.isMobilePlatform;

		foreach(Graphic g in JumpGlows) {
			g.color = FadedColor;
		}

		foreach(Graphic g in FlipGlows) {
			g.color = FadedColor;
		}

		// PC tips name the X and Z keys, while mobile tips name the screen side through another
		// localized string.
		TipsText.text = LocalizationManager.GetFormattedString("tutorial_jump_start", isPC ? "X" : LocalizationManager.GetString("tutorial_left_side"));
	}

	public void JumpInput(){
		if(Game.player.isDead || !gameObject.activeSelf)
			return;

		jumpTime = Time.time;
		isJumping = true;
		foreach(Graphic g in JumpGlows) {
			g.color = Color.white;
		}
		jumps ++;
		totalJumps++;
	}

	public void StopJumpInput(){
		// A release only counts while the player is jumping.
		if(!Game.player.jumping)
			return;

		if(Game.player.isDead || !gameObject.activeSelf)
			return;

		isJumping = false;

		if(curState == TutorialState.Start){
			// Start ends on the release of the third jump in total.
			if(totalJumps > 2){
				curState = TutorialState.JumpLong;
				TipsText.text = LocalizationManager.GetFormattedString("tutorial_tip_jump_long", isPC ? "X" : LocalizationManager.GetString("tutorial_left_side"));
			}
			return;
		}
		else if(curState == TutorialState.JumpLong){
			// A hold of more than 0.6 s since the last press passes JumpLong.
			if(Time.time - jumpTime > 0.6f){
				curState = TutorialState.JumpSeveralTimes;
				TipsText.text = LocalizationManager.GetString("tutorial_tip_jump_airborn");
			}
			return;
		}
		else if(curState == TutorialState.JumpSeveralTimes){
			// Update resets jumps to 0 whenever the player is on the ground, so three presses are
			// needed in one airborne stretch.
			if(jumps > 2){
				curState = TutorialState.Flip;
				TipsText.text = LocalizationManager.GetFormattedString("tutorial_flip_start", isPC ? "Z" : LocalizationManager.GetString("tutorial_right_side"));
			}
			return;
		}
	}

	public void FlipInput(){
		if(Game.player.isDead || !gameObject.activeSelf)
			return;

		// Checked before the Flip branch so the flip that enters FlipAirborn does not also count
		// as airborne. The third airborne flip reaches End.
		if(curState == TutorialState.FlipAirborn && !Game.player.isSurfaced){
			airbornFlips++;
			if(airbornFlips > 2){
				TipsText.text = LocalizationManager.GetString("tutorial_tip_end");
				curState = TutorialState.End;
				StartCoroutine(MakeHard());
			}
		}
		if(curState == TutorialState.Flip){
			flips++;
			// The fifth flip, on the ground or in the air, moves on.
			if(flips > 4){
				TipsText.text = LocalizationManager.GetString("tutorial_tip_flip_airborn");
				curState = TutorialState.FlipAirborn;
			}
		}

		foreach(Graphic g in FlipGlows) {
			g.color = Color.white;
		}
	}

	private IEnumerator MakeHard(){
		// After the wait, it raises pool speed and intensity, starts boulder spawning at once,
		// shortens laser intervals and fires laser and side-ray events.
		yield return new WaitForSeconds(2f);
		GameSettings.BasePoolSpeed = 30f;
		Game.gameIntensity = 7f;
		Game.gameIntensityLerp = 1f;
		GameSettings.BaseMaxGameIntensity = 2f;

		OffScreenBoulderSpawner.Instance.nextSpawn = Time.time;
		OffScreenBoulderSpawner.Instance.rate = 0.7f;

		GameSettings.MinRandomLaserSeconds = 0.1f;
		GameSettings.RandomLaserSeconds = 0.6f;
		GameSettings.LaserEnemyBaseOccurance = 0.1f;
		Game.eventHandler.randomLaserSeconds = 0.4f;
		Game.eventHandler.RandomLaserEvent();
		Game.eventHandler.SideRayEvent();
	}
	
	private void Update () {
		// Jump glows stay lit while the button is held.
		if(!isJumping){
			foreach(Graphic g in JumpGlows) {
				g.color = Color.Lerp(g.color, FadedColor , Time.deltaTime * 5f);
			}
		}

		foreach(Graphic g in FlipGlows) {
			g.color = Color.Lerp(g.color, FadedColor , Time.deltaTime * 3f);
		}
		
		if(Game.player.isSurfaced){
			jumps = 0;
		}
	}
}
