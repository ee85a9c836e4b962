using UnityEngine;
using UnityEngine.UI;

public class SweetText : Text
{
    protected override void Awake()
    {
        // Only while playing, so the editor keeps the key in the saved text.
        if (Application.isPlaying)
        {
            // Load the text from the language script
            text = LocalizationManager.GetString(text);
        }
        base.Awake();
    }
}
