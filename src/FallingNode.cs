using UnityEngine;

/// <summary>
/// Once armed by Init, the node drops away (gaining speed, spinning if asked) after the local
/// player has left it, and is destroyed when it is out of sight below.
/// </summary>
public class FallingNode : MonoBehaviour {
    private const float gravity = 60f;

    public Node node;

    private Renderer rend;
    private bool armed;
    private float delay;
    private float baseRotation;
    private float spinSpeed;
    private float angle;
    private float fallSpeed;

    public void SetBaseRotation() {
        baseRotation = rigidbody2D.rotation;
    }

    public void Init(System.Random rand, Renderer renderer, bool spin) {
        rend = renderer;
        delay = OFCRandom.RandomFloatRange(0.1f, 0.6f, rand);
        spinSpeed = spin ? OFCRandom.RandomFloatRange(-60f, 60f, rand) : 0f;
        armed = true;
    }

    void FixedUpdate() {
        if (!armed || !node.LeftByPlayer)
            return;
        delay -= Time.fixedDeltaTime;
        if (delay > 0f)
            return;
        fallSpeed += gravity * Time.fixedDeltaTime;
        angle += spinSpeed * Time.fixedDeltaTime;
        rigidbody2D.MovePosition(rigidbody2D.position + Vector2.up * -fallSpeed * Time.fixedDeltaTime);
        rigidbody2D.MoveRotation(baseRotation + angle);
        if (!rend.isVisible || transform.position.y < Game.poolPos - 100f)
            Destroy(gameObject);
    }
}
