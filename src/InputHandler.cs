using UnityEngine;

/// <summary>
/// Turns keys (X jump, Z flip) or touches (left half jump, right half flip) into the local player's
/// actions, and tells the tutorial first.
/// </summary>
public class InputHandler : MonoBehaviour
{
	private TutorialCanvas tutorialCanvas;
	private bool touchJumping;

	public void RegisterTutorialCanvas(TutorialCanvas canvas)
	{
		tutorialCanvas = canvas;
	}

	void Update()
	{
		LocalPlayer player = Game.player as LocalPlayer;
		if (player == null || player.isDead) return;

		bool jump, stopJump, flip;
		if (Application.isMobilePlatform)
		{
			bool leftHalf = Input.mousePosition.x < Screen.width * 0.5f;
			jump = Input.GetMouseButtonDown(0) && leftHalf;
			flip = Input.GetMouseButtonDown(0) && !leftHalf;
			// Only the release of the touch that jumped stops the jump.
			stopJump = Input.GetMouseButtonUp(0) && touchJumping;
			if (jump) touchJumping = true;
			if (stopJump) touchJumping = false;
		}
		else
		{
			jump = Input.GetKeyDown(KeyCode.X);
			stopJump = Input.GetKeyUp(KeyCode.X);
			flip = Input.GetKeyDown(KeyCode.Z);
		}
		if (GameSettings.CurrentMode == GameMode.NoFlip) flip = false;

		// The tutorial hears each input before the player acts, as it reads the jump state.
		if (jump)
		{
			if (tutorialCanvas) tutorialCanvas.JumpInput();
			player.JumpInput();
		}
		if (stopJump)
		{
			if (tutorialCanvas) tutorialCanvas.StopJumpInput();
			player.StopJump();
		}
		if (flip)
		{
			if (tutorialCanvas) tutorialCanvas.FlipInput();
			player.Flip();
		}
	}
}
