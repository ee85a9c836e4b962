using UnityEngine;

/// <summary>
/// Marks a Dangerous collider as the ring of a node: touching it is a NodeRing death (LocalPlayer).
/// </summary>
public class NodeRingObject : MonoBehaviour {
}
