/*
 * On Start, fills each settings label with its localized text, one key per label. This loads the
 * language file if none is loaded yet, and any missing key appears as LOC_MISSING text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsLocalizing : MonoBehaviour
{
	public Text Title;
	public Text Sound;
	public Text Music;
	public Text TargetFPS;
	public Text IngameTimer;
	public Text Lights;
	public Text CameraShakes;
	public Text BoostDirectionPrompt;
	public Text EnterName;

	/// <summary>
	/// Runs once, so a later ChangeLocalization does not relabel this screen.
	/// </summary>
	public void Start(){
		Title.text = LocalizationManager.GetString( "settings" );
		Sound.text = LocalizationManager.GetString( "sound" );
		Music.text = LocalizationManager.GetString( "music" );
		TargetFPS.text = LocalizationManager.GetString( "target_fps" );
		IngameTimer.text = LocalizationManager.GetString( "ingame_timer" );
		Lights.text = LocalizationManager.GetString( "use_lights" );
		CameraShakes.text =LocalizationManager.GetString( "camera_shakes" );
		BoostDirectionPrompt.text = LocalizationManager.GetString( "boost_dir_prompt" );
		EnterName.text = LocalizationManager.GetString( "enter_name" );
	}
}
