/// <summary>
/// Sets ModeName and ModeDescription to the localized name and description of the given mode. Each
/// value is read from LocalizationManager with a key made of a "name_" or "d_" prefix and a
/// lowercase word for the mode. The values stay in the static fields until the next call, so
/// callers run SetDescription first and read the fields afterwards.
/// </summary>
public class GameDescription
{
    /// <summary>
    /// Both fields start null and hold whatever the most recent call with a handled mode stored.
    /// </summary>
    public static string ModeName;
    public static string ModeDescription;

    public static void SetDescription(GameMode mode) {
        // Any mode that has no case here leaves both fields at their previous values.
        switch (mode) {
        case GameMode.Tutorial:
                ModeName = LocalizationManager.GetString("name_tutorial");
                ModeDescription = LocalizationManager.GetString("d_tutorial");
            break;
        case GameMode.Easy:
                ModeName = LocalizationManager.GetString("name_easy");
                ModeDescription = LocalizationManager.GetString("d_easy");
            break;
        case GameMode.Medium:
                ModeName = LocalizationManager.GetString("name_medium");
                ModeDescription = LocalizationManager.GetString("d_medium");
            break;
		case GameMode.Hard:
			    ModeName = LocalizationManager.GetString("name_hard");
				ModeDescription = LocalizationManager.GetString("d_hard");
			break;
        case GameMode.Nightmare:
                ModeName = LocalizationManager.GetString("name_nightmare");
                ModeDescription = LocalizationManager.GetString("d_nightmare");
            break;
        case GameMode.Doom:
                ModeName = LocalizationManager.GetString("name_doom");
                ModeDescription = LocalizationManager.GetString("d_doom");
            break;
        case GameMode.FeverDream:
                ModeName = LocalizationManager.GetString("name_feverdream");
                ModeDescription = LocalizationManager.GetString("d_feverdream");
            break;
        case GameMode.BoulderCade:
                ModeName = LocalizationManager.GetString("name_bouldercade");
                ModeDescription = LocalizationManager.GetString("d_bouldercade");
            break;
        case GameMode.NoFlip:
                ModeName = LocalizationManager.GetString("name_noflip");
                ModeDescription = LocalizationManager.GetString("d_noflip");
            break;
        case GameMode.LeapOfFaith:
                ModeName = LocalizationManager.GetString("name_leapoffaith");
                ModeDescription = LocalizationManager.GetString("d_leapoffaith");
            break;
        case GameMode.Labyrinth:
                ModeName = LocalizationManager.GetString("name_labyrinth");
                ModeDescription = LocalizationManager.GetString("d_labyrinth");
            break;
        case GameMode.NoMistakes:
                ModeName = LocalizationManager.GetString("name_nomistakes");
                ModeDescription = LocalizationManager.GetString("d_nomistakes");
            break;
        case GameMode.ManyJumps:
                ModeName = LocalizationManager.GetString("name_manyjumps");
                ModeDescription = LocalizationManager.GetString("d_manyjumps");
            break;
        case GameMode.DontTouchGround:
                ModeName = LocalizationManager.GetString("name_donttouchground");
                ModeDescription = LocalizationManager.GetString("d_donttouchground");
            break;
        case GameMode.OneNode:
                ModeName = LocalizationManager.GetString("name_onenode");
                ModeDescription = LocalizationManager.GetString("d_onenode");
            break;
        // The keys for SecretA and SecretB are literal words that differ from the enum names, so
        // renaming these enum members does not change which strings are shown.
        case GameMode.SecretA:
                ModeName = LocalizationManager.GetString("name_raymania");
                ModeDescription = LocalizationManager.GetString("d_raymania");
            break;
        case GameMode.SecretB:
                ModeName = LocalizationManager.GetString("name_wobblewobble");
                ModeDescription = LocalizationManager.GetString("d_wobblewobble");
            break;
        // SecretC assigns nothing, so the name and description of the previously described mode
        // remain in place.
        case GameMode.SecretC:
            break;
        }
    }
}
