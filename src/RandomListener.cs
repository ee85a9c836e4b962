using UnityEngine;

/// <summary>
/// A part of a node that Node.InitRandomizers sets up from the node's seeded randomizer.
/// </summary>
public abstract class RandomListener : MonoBehaviour {
    public abstract void Randomize(System.Random rand);
}
