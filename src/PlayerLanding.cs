using UnityEngine;

public class PlayerLanding : MonoBehaviour {
    private LocalPlayer player;


	// Use this for initialization
	void Start () {
        player = GetComponentInParent<LocalPlayer>();
	}

    void OnCollisionEnter2D(Collision2D col)
    {
        // Dangerous contacts are PlayerVul's; every other collision of the landing collider lands the runner.
        if(col.collider.tag != "Dangerous")
        {
            player.CollisionRelay(col);
        }
    }
}
