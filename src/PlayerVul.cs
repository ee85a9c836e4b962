/*
 * Forwards physics contacts to the LocalPlayer found on this object or a parent: collisions only
 * from colliders tagged Dangerous, trigger entries unfiltered.
 */
using UnityEngine;

public class PlayerVul : MonoBehaviour {
    private LocalPlayer player;


	// Use this for initialization
	void Start () {
        // Checks this object first, then its ancestors, so the relay can sit on a child collider.
        player = GetComponentInParent<LocalPlayer>();
	}

    void OnCollisionEnter2D(Collision2D col)
    {
        if(col.collider.tag == "Dangerous")
        {
            player.CollisionRelay(col);
        }
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        player.TriggerRelay(col);
    }
}
