/*
 * Raises a hazard after the first second of play, follows the player horizontally and publishes
 * its height to Game.poolPos. Its speed scales with Game.gameSpeed. Off-screen it snaps up to its
 * accumulated position. If the player gets more than GameSettings.MaxPoolDistance ahead, it is
 * pulled up. Its closeness drives camera shakes and the loop's volume.
 */
using UnityEngine;
using System.Collections;

public class ThePool : MonoBehaviour {

	private float actualPosition = 0f;
	public  Renderer frontRenderer;
	private float nextShake;
	public Renderer BGGradient;

	public float maxVolume =0.8f;

	private float basePoolSpeed = 0.54f;

	IEnumerator Start () {
		nextShake = Time.time;
		basePoolSpeed = GameSettings.BasePoolSpeed;
		// In Tutorial mode the pool starts 2000 units lower.
		if(GameSettings.CurrentMode == GameMode.Tutorial)
			transform.Translate(Vector3.down * 2000f);

		Game.poolPos = transform.position.y;
		actualPosition = transform.position.y;
		yield return null;//delay to allow game settings to setup first
		audio.clip = AudioManager.GetLooping("DeathPoolloop");
		BGGradient.material.SetColor("_TintColor", Background.Instance.BGGradientColor);
		audio.volume = 0f;
		audio.Play();
	}

	void Update () {
		// Nothing moves before the first second, or once the pool is more than 350 units above the
		// player.
		if(Game.timer < 1f || Game.poolPos > Game.player.transform.position.y + 350) return;

		float fixedSpeed = basePoolSpeed * Game.gameSpeed;

		actualPosition += fixedSpeed * Time.deltaTime;
		// While its front is visible, or in NoMistakes, it rises smoothly. Off-screen it jumps to
		// actualPosition, which advances every frame, and Max keeps it from moving down.
		if(frontRenderer.isVisible|| GameSettings.CurrentMode == GameMode.NoMistakes)
			transform.position = new Vector3(Mathf.Lerp(transform.position.x, Game.player.transform.position.x, Time.deltaTime), transform.position.y + fixedSpeed * Time.deltaTime, 0 );
		else
			transform.position = new Vector3(Mathf.Lerp(transform.position.x, Game.player.transform.position.x, Time.deltaTime), Mathf.Max(actualPosition, transform.position.y), 0 );

		if(Game.player.transform.position.y - transform.position.y < 350f && Time.time > nextShake)
		{
			nextShake = Time.time + 0.1f;
			// Strength grows as the gap shrinks: a 175-unit gap gives 0.5. Shakes are at least 0.1
			// s apart.
			float amount = Mathf.InverseLerp(350, 0, Game.player.transform.position.y - transform.position.y);
			if(Settings.CameraShakesEnabled)
			{
				if(GameSettings.CurrentMode == GameMode.NoMistakes)
				{
					Thinksquirrel.Utilities.CameraShake.ShakeAll(
				       Thinksquirrel.Utilities.CameraShake.ShakeType.LocalPosition,
				       Settings.MaxCameraShakesAtOnce,
				       Random.insideUnitSphere * 0.3f * amount,
				       Random.insideUnitSphere * 0.2f * amount,
				       0.02f,
				       40f,
				       35f,
				       1f,
				       false);
				}
				else
				{
					Thinksquirrel.Utilities.CameraShake.ShakeAll(
					Thinksquirrel.Utilities.CameraShake.ShakeType.LocalPosition,
					Settings.MaxCameraShakesAtOnce,
					Random.insideUnitSphere * 0.8f * amount,
					Random.insideUnitSphere * 0.6f * amount,
					0.1f,
					40f,
					25f,
					1f,
					false);
				}
			}
		}

		if(Game.player.transform.position.y > transform.position.y + GameSettings.MaxPoolDistance)
		{
			// Pulls the pool at five times deltaTime toward the largest gap allowed behind the
			// player.
			transform.position = new Vector3(transform.position.x,
			                                 Mathf.Lerp(transform.position.y, Game.player.transform.position.y - GameSettings.MaxPoolDistance, Time.deltaTime * 5),
			                                 transform.position.z);
		}

		Game.poolPos = transform.position.y;

		
		// A 300-unit gap with master volume 1 gives 0.5, which is then capped at maxVolume.
		// NoMistakes halves it after the cap.
		audio.volume = Mathf.Clamp(Mathf.InverseLerp(600,0,Game.centerOfFrame.y - Game.poolPos) * AudioManager.volume, 0f, maxVolume);//games up to 600 shouldnt have the pool on screen
		
		if(GameSettings.CurrentMode == GameMode.NoMistakes)
		{
			audio.volume *= 0.5f;
		}

		// Pitch and pan are picked at random again every frame.
		audio.pitch = Random.Range (0.85f,1.05f);
		audio.pan = Random.Range (-0.5f,0.5f);

	}
}
