using UnityEngine;
using System;


/// <summary>
/// Randomly rotates node and model on spawn
/// </summary>
public class StartWithRandomRotation : RandomListener
{
    public override void Randomize(System.Random rand) {
        // Needs a FallingNode on the same object. The base rotation is recorded again so it holds
        // the new angle.
        rigidbody2D.rotation = OFCRandom.RandomFloatRange(0f, 360f, rand);
        GetComponent<FallingNode>().SetBaseRotation();
    }
}
