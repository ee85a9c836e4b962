/*
 * Settings panel: OnEnable copies the stored Settings values into the sliders and toggles and
 * fills the version, user id and name texts, and the public handlers pass each change on to
 * Settings or the audio managers. A typed name waits in tempUserName until Save, which applies it
 * and then persists all settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HTTP;

public class SettingsPanel : MonoBehaviour {

	public Slider AudioSlider;
	public Slider MusicSlider;
	public Slider FrameRateSlider;

	public Toggle ShakeToggle;
	public Toggle TimerToggle;
	public Toggle JumpDirToggle;
	public Toggle LightToggle;

	public GameObject RestorePuchasesIOSButton;
    public Text DefaultNameText;

	public Text VersionAndUserID;

	private string tempUserName;

	public Material[] ingameMats;

	public void SetLitMaterials() {
		// Chooses the lit shader when Settings.UseLights is true, else the multiply one, and gives
		// that one shader to each listed material.
		Shader litShader = Shader.Find(Settings.UseLights ? "MatCap/Vertex/Textured Lit" : "MatCap/Vertex/Textured Multiply");
		foreach(Material mat in ingameMats) {
			mat.shader = litShader;
		}
	}
	public Text FrameRateText;
	private float lastSound;

	void OnEnable() {
		lastSound = Time.time+0.1f;
		if(SystemInfo.graphicsDeviceVersion.Contains("ES 2.0")) {
			LightToggle.transform.parent.gameObject.SetActive(false);
		}

		AudioSlider.value = Settings.Volume;
		MusicSlider.value = Settings.MusicVolume;
		FrameRateSlider.value = Settings.TargetFrameRate;

		ShakeToggle.isOn = Settings.CameraShakesEnabled;
		TimerToggle.isOn = Settings.TimerEnabled;
		JumpDirToggle.isOn = Settings.JumpDirEnabled;
		LightToggle.isOn = Settings.UseLights;

		FrameRateText.text = Settings.TargetFrameRate + "";

		VersionAndUserID.text = "BACKEND VERSION: 1.0." + 9 + " USER ID: " + OFCAuthWizard.Instance.UserId;

        DefaultNameText.text = OFCAuthWizard.Instance.UserName;
		// Cleared on each enable, so Save renames only when a name was typed while the panel was
		// open.
		tempUserName = string.Empty;
	}

	public void SetMusic(float vol) {
		MusicManagerPlus.UpdateVolume(vol);
	}

	public void OnNameChange(string s) {
        tempUserName = s;
	}

	public void SetAudio(float vol) {
		AudioManager.UpdateVolume(vol);
	}

	public void ToggleTimer(bool on) {
		Settings.TimerEnabled = on;
	}

	public void ToggleCameraShake(bool on) {
		Settings.CameraShakesEnabled = on;
	}

	public void ToggleLights(bool on) {
		Settings.UseLights = on;
		SetLitMaterials();
	}

	public void ToggleJumpDir(bool on) {
		Settings.JumpDirEnabled = on;
	}

	public void SetApplicationFrameRate(float frameRate) {
		Application.targetFrameRate = Mathf.RoundToInt(frameRate);
		Settings.TargetFrameRate = Application.targetFrameRate;
		// Shows the slider's raw float, not the rounded rate stored in Settings.
		FrameRateText.text = frameRate + "";
	}

	public void RestorePurchases() {
		OFCStoreWrapper.RestorePurchases();
	}

	public void Save() {
		if(tempUserName != string.Empty) {
            // The counter event is sent only the first time a name is set, which is tracked by the
            // userNameSet pref.
            if (PlayerPrefs.GetInt("userNameSet", 0) == 0) {
                RealTimeTcpLogger.TrySend("ofc." + Game.VersionNumber + ".flow.setUserName:1|c");
            }
			PlayerPrefs.SetInt("userNameSet", 1);
            OFCAuthWizard.Instance.SetUserName(tempUserName);
		}
		Settings.SavePlayerPrefs();
	}

	public void SoundExample() {
		// Plays only if 0.5 s have passed since the last play; OnEnable sets lastSound 0.1 s
		// ahead, so nothing plays in the first 0.6 s.
		if(lastSound > Time.time-0.5) return;
		lastSound = Time.time;
		AudioManager.PlaySound("Menu Access Denied", transform.position, 0, 0.5f, false, 1f);
	}
}
