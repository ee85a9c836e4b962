using UnityEngine;

/// <summary>
/// The jet pack's flame: burns against the jump while boosting (sputters on the last jump),
/// puffs on landing hits, and comes off the runner when it dies.
/// </summary>
public class JetPackHandler : MonoBehaviour {
    public LineRenderer Flame;
    public float boostLength = 12f;
    public float hardHitLength = 6f;
    public float lightHitLength = 3f;
    public float hitTime = 0.25f;

    private bool boosting;
    private bool sputter;
    private bool detached;
    private Vector3 flameDir;
    private float length;
    private float hitEnd;
    private Vector3 velocity;

    void Start() {
        Flame.enabled = false;
    }

    public void StartBoost(Vector2 direction, bool noJumpsLeft) {
        boosting = true;
        sputter = noJumpsLeft;
        flameDir = -direction.normalized;
        length = boostLength;
    }

    public void EndBoost() {
        boosting = false;
    }

    public void HardHit() {
        Hit(hardHitLength);
    }

    public void LightHit() {
        Hit(lightHitLength);
    }

    private void Hit(float l) {
        length = l;
        hitEnd = Time.time + hitTime;
    }

    // The runner's object is switched off right after, so the pack leaves it and tumbles down.
    public void Detach() {
        boosting = false;
        hitEnd = 0f;
        detached = true;
        transform.parent = null;
        velocity = Random.insideUnitCircle.normalized * 40f;
    }

    void LateUpdate() {
        if (detached) {
            velocity += Vector3.down * 150f * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
            transform.Rotate(Vector3.forward * 400f * Time.deltaTime);
        }
        Flame.enabled = (boosting && (!sputter || Random.value > 0.5f)) || Time.time < hitEnd;
        if (!Flame.enabled)
            return;
        Vector3 dir = boosting ? flameDir : -transform.up;
        Flame.SetPosition(0, transform.position);
        Flame.SetPosition(1, transform.position + dir * length);
    }
}
