using UnityEngine;

/// <summary>
/// Turns the object around z. A Rigidbody2D is turned by physics, so a runner on it rides along.
/// </summary>
public class Rotate : MonoBehaviour {
    public float zSpeed;

    void FixedUpdate() {
        if (rigidbody2D)
            rigidbody2D.MoveRotation(rigidbody2D.rotation + zSpeed * Time.fixedDeltaTime);
    }

    void Update() {
        if (!rigidbody2D)
            transform.Rotate(0f, 0f, zSpeed * Time.deltaTime);
    }
}
