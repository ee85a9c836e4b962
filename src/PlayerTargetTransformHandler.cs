using UnityEngine;

/// <summary>
/// Turns the runner's mesh (BasePlayer.MeshParent) to the Left or Right facing and moves its
/// look-at point (BasePlayer.LookAtTransform) to the look target of its state.
/// </summary>
public class PlayerTargetTransformHandler : MonoBehaviour {
    public Transform Left;
    public Transform Right;
    public Transform LookAtBoosting;
    public Transform LookAtFalling;
    public Transform LookAtRunning;
    public float turnSpeed = 12f;
    public float lookSpeed = 8f;

    private BasePlayer player;
    private Transform target;

    void Awake() {
        player = GetComponentInParent<BasePlayer>();
    }

    void LateUpdate() {
        if (target)
            player.MeshParent.rotation = Quaternion.Lerp(player.MeshParent.rotation, target.rotation, Time.deltaTime * turnSpeed);
    }

    public void SetLookPosition(Transform look) {
        Transform t = player.LookAtTransform;
        t.position = Vector3.Lerp(t.position, look.position, Time.deltaTime * lookSpeed);
    }

    // Turns towards the facing over the next frames.
    public void SetTarget(Transform facing) {
        target = facing;
    }

    public void SetTargetDirectly(Transform facing) {
        target = facing;
        player.MeshParent.rotation = facing.rotation;
    }

    // Mirrors the look point across the runner's up line, so the head turns with it.
    public void Flip() {
        Transform t = player.LookAtTransform;
        Vector3 right = player.transform.right;
        t.position -= 2f * Vector3.Dot(t.position - player.transform.position, right) * right;
    }
}
