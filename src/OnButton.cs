using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Lets a key press a UI button; the Button on the same object does the work.
/// </summary>
public class OnButton : MonoBehaviour
{
    public KeyCode Key;
    private float lastEnableTime;
    private bool isHolding;

    public bool Holdable = false;

    private void Update()
    {
        // Key presses within 0.2 s of enabling are ignored, held keys too, so the key that opened a
        // page cannot also press a button on it.
        if (Time.time > lastEnableTime + 0.2f && Input.GetKeyDown(Key))
        {
            OnButtonClick();
        }
        else if (Holdable && Time.time > lastEnableTime + 0.2f && Input.GetKey(Key))
        {
            OnButtonClick();
        }
        else if (isHolding)
        {
            OnButtonClick();
        }
    }

    void OnEnable()
    {
        lastEnableTime = Time.time;
    }

    public void OnButtonClick()
    {
        GetComponent<Button>().onClick.Invoke();
    }

    public void BeginHold()
    {
        isHolding = true;
    }

    public void EndHold()
    {
        isHolding = false;
    }
}
