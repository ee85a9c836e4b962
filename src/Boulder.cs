using UnityEngine;

/// <summary>
/// A boulder flying straight through the level; tagged Dangerous, it kills the runner it touches.
/// </summary>
public class Boulder : MonoBehaviour {
    public Vector2 velocity;
    public float spin = 90f;
    public float lifeTime = 8f;

    void Start() {
        Destroy(gameObject, lifeTime);
    }

    void FixedUpdate() {
        rigidbody2D.MovePosition(rigidbody2D.position + velocity * Time.fixedDeltaTime);
        rigidbody2D.MoveRotation(rigidbody2D.rotation + spin * Time.fixedDeltaTime);
    }
}
