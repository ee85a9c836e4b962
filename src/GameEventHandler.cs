/*
 * Each hazard is a segment tested against the runner with PlayerLineIntersection and reported
 * through Kill, which ignores anyone but a live, vulnerable local player. Random lasers and side
 * rays run as two endless Repeat coroutines, started only when the mode sets RandomLaserSeconds
 * above zero. Each round starts a Beam coroutine that blinks, fires and removes its line. Laser
 * enemies are registered by EnemySpawnCheck and tested every frame in Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lasers and rays: random lasers on a timer (they destroy the nodes they cross), side rays, and
/// the turning laser enemies Spawner places. Each is a segment that kills the runner it crosses.
/// </summary>
public class GameEventHandler : MonoBehaviour {
    // Seconds until the next random laser.
    public float randomLaserSeconds;
    public float laserLength = 1200f;
    public float laserSpread = 100f;
    public float sideRaySpread = 60f;
    public float warnTime = 1f;
    public float fireTime = 0.4f;
    public float laserEnemyRange = 160f;
    public float laserEnemyMaxSpeed = 45f;

    private List<Transform> enemies = new List<Transform>();

    void Start() {
        if (GameSettings.RandomLaserSeconds > 0f) {
            // Set before RandomLaserEvent because Repeat(false) reads it as its first wait.
            randomLaserSeconds = NextLaserSeconds();
            RandomLaserEvent();
            SideRayEvent();
        }
    }

    void Update() {
        // Destroyed or pool-deactivated enemies are dropped before the loop; a respawned transform
        // comes back through EnemySpawnCheck.
        enemies.RemoveAll(e => !e || !e.gameObject.activeInHierarchy);
        foreach (Transform e in enemies) {
            Vector2 a = e.position;
            // The beam runs laserEnemyRange (160) units from the enemy along its local up.
            Vector2 b = a + (Vector2)e.up * laserEnemyRange;
            LineRenderer line = e.GetComponent<LineRenderer>();
            line.SetPosition(0, a);
            line.SetPosition(1, b);
            if (PlayerLineIntersection.Intersects(a, b))
                Kill(DeathAchievements.LaserEnemy);
        }
    }

    // Starts the random lasers: the first after randomLaserSeconds.
    public void RandomLaserEvent() {
        StartCoroutine(Repeat(false));
    }

    public void SideRayEvent() {
        StartCoroutine(Repeat(true));
    }

    // Spawner places a laser enemy instead of a node; its turn comes from the square's seed.
    public void EnemySpawnCheck(Vector2 position, System.Random rand, Square square) {
        Transform t = PoolManager.Pools["Objects"].Spawn(Game.library.LaserEnemy, position, Quaternion.Euler(0f, 0f, OFCRandom.RandomFloatRange(0f, 360f, rand)));
        // Angle and turn speed come from the square's seeded rand, so one seed always gives the
        // same enemies.
        t.GetComponent<Rotate>().zSpeed = OFCRandom.RandomFloatRange(-laserEnemyMaxSpeed, laserEnemyMaxSpeed, rand);
        square.SpawnedTransforms.Add(t);
        // The pool can hand back a transform already listed, so it is added only once.
        if (!enemies.Contains(t))
            enemies.Add(t);
    }

    private float NextLaserSeconds() {
        // In SecretA (1.5 and 3) this gives 1.5 to 4.5 seconds; side rays wait twice that, 3 to 9.
        return GameSettings.MinRandomLaserSeconds + Random.value * GameSettings.RandomLaserSeconds;
    }

    private IEnumerator Repeat(bool side) {
        float wait = side ? NextLaserSeconds() * 2f : randomLaserSeconds;
        while (true) {
            yield return new WaitForSeconds(wait);
            if (side) {
                // The next wait is drawn before the player check, so a round skipped while the
                // player is dead still schedules the next.
                wait = NextLaserSeconds() * 2f;
            } else {
                randomLaserSeconds = NextLaserSeconds();
                wait = randomLaserSeconds;
            }
            if (Game.player == null || Game.player.isDead)
                continue;
            Vector2 p = Game.player.transform.position;
            if (side) {
                p.y += Random.Range(-sideRaySpread, sideRaySpread);
                StartCoroutine(Beam(p + Vector2.left * laserLength * 0.5f, p + Vector2.right * laserLength * 0.5f, DeathAchievements.SideRay));
            } else {
                // Centre lands within laserSpread of the player, direction is random, and the beam
                // spans laserLength, half on each side.
                p += Random.insideUnitCircle * laserSpread;
                Vector2 d = Random.insideUnitCircle.normalized * laserLength * 0.5f;
                StartCoroutine(Beam(p - d, p + d, DeathAchievements.RandomLaser));
            }
        }
    }

    // Blinks as a warning, then burns for fireTime.
    private IEnumerator Beam(Vector2 a, Vector2 b, DeathAchievements death) {
        LineRenderer line = ((GameObject)Instantiate(Game.library.LaserLine)).GetComponent<LineRenderer>();
        line.SetPosition(0, a);
        line.SetPosition(1, b);
        for (float t = 0f; t < warnTime; t += Time.deltaTime) {
            // On for 0.1 s, off for 0.1 s; with warnTime 1 that gives five blinks.
            line.enabled = Mathf.Repeat(t, 0.2f) < 0.1f;
            yield return null;
        }
        line.enabled = true;
        // Only random lasers break nodes, once, when they start to burn.
        if (death == DeathAchievements.RandomLaser)
            DestroyNodes(a, b);
        for (float t = 0f; t < fireTime; t += Time.deltaTime) {
            // Tested every frame while the beam burns, not once.
            if (PlayerLineIntersection.Intersects(a, b))
                Kill(death);
            yield return null;
        }
        Destroy(line.gameObject);
    }

    private void DestroyNodes(Vector2 a, Vector2 b) {
        foreach (Square s in Game.grid.SqrGrid) {
            foreach (Node n in s.SpawnedNodes) {
                // Nodes already exploding have their collider off, so a second laser does not
                // start them again.
                if (!n.gameObject.activeInHierarchy || !n.collider2D.enabled)
                    continue;
                Bounds bounds = n.collider2D.bounds;
                Vector2 c = bounds.center;
                // Projects the node centre onto the segment, clamped to its ends. For a=(0,0),
                // b=(100,0), c=(50,10): along=0.5, closest point (50,0), distance 10, so the node
                // breaks if its half width exceeds 10.
                float along = Mathf.Clamp01(Vector2.Dot(c - a, b - a) / (b - a).sqrMagnitude);
                if ((a + (b - a) * along - c).magnitude < bounds.extents.x)
                    StartCoroutine(Explode(n));
            }
        }
    }

    private IEnumerator Explode(Node n) {
        GhostPlayer ghost = GhostPlayer.MainGhost;
        // A ghost stands on the node when a point just under its feet is inside the node.
        if (ghost && ghost.isSurfaced && n.collider2D.OverlapPoint(ghost.transform.position - ghost.transform.up * 5f))
            ghost.LooseFooting();
        LocalPlayer local = Game.player as LocalPlayer;
        if (local)
            local.NodeDestroyed(n);
        // Disabled at once so the runner falls through during the 0.5 s explosion.
        n.collider2D.enabled = false;
        VertexJitter jitter = n.GetComponentInChildren<VertexJitter>();
        if (jitter)
            jitter.Explosion();
        yield return new WaitForSeconds(0.5f);
        // Switched off; the collider is ready again for the node's next spawn from the pool.
        n.gameObject.SetActive(false);
        n.collider2D.enabled = true;
    }

    private static void Kill(DeathAchievements death) {
        LocalPlayer p = Game.player as LocalPlayer;
        if (p == null || p.isDead || p.Invincible)
            return;
        // Die gets the lowercased name, while the PlayerPrefs key keeps the enum's own casing.
        p.Die("death_" + death.ToString().ToLower());
        PlayerPrefs.SetInt("death_" + death, 1);
    }
}
