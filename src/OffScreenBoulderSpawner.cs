using UnityEngine;

/// <summary>
/// Throws boulders from off screen (above or beside the player) towards it, one every rate
/// seconds; on in BoulderCade, and when the tutorial makes it hard.
/// </summary>
public class OffScreenBoulderSpawner : MonoBehaviour {
    public static OffScreenBoulderSpawner Instance;

    public float nextSpawn;
    // Seconds between boulders; 0 throws none.
    public float rate;
    public float boulderCadeRate = 1.5f;
    public float spawnDistance = 450f;
    public float speed = 200f;
    public float aimSpread = 40f;

    void Awake() {
        Instance = this;
    }

    void Start() {
        if (GameSettings.CurrentMode == GameMode.BoulderCade)
            rate = boulderCadeRate;
        nextSpawn = Time.time + rate;
    }

    void Update() {
        if (rate <= 0f || Time.time < nextSpawn || Game.player == null || Game.player.isDead)
            return;
        nextSpawn = Time.time + rate;
        Vector2 target = Game.player.transform.position;
        Vector2 from = target + new Vector2(Random.Range(-1f, 1f), Random.Range(0.2f, 1f)).normalized * spawnDistance;
        GameObject b = (GameObject)Instantiate(Game.library.Boulder, from, Quaternion.identity);
        b.GetComponent<Boulder>().velocity = (target + Random.insideUnitCircle * aimSpread - from).normalized * speed * Mathf.Max(1f, Game.gameSpeed);
    }
}
