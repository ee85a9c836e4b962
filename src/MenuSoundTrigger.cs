/*
 * Exposes public methods for menu events, each playing one named effect through AudioManager at
 * this object's position; AudioManager.Init must have run first, or the shared pool does not
 * exist.
 */
using UnityEngine;

public class MenuSoundTrigger : MonoBehaviour {

	public void AccessDenied()
	{
		AudioManager.PlaySound ("Menu Access Denied", transform.position);
	}

	public void SwipeLeft()
	{
		AudioManager.PlaySound ("Menu Swipe Left", transform.position);
	}

	public void SwipeRight()
	{
		AudioManager.PlaySound ("Menu Swipe Right", transform.position);
	}

	public void Back()
	{
		AudioManager.PlaySound ("Menu Back", transform.position);
	}

	public void Click()
	{
		AudioManager.PlaySound ("Menu Click Accept", transform.position);
	}
}
