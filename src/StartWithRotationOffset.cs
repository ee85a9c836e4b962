/*
 * Adds a random turn of up to zOffset degrees either way to the body's current rotation when
 * randomized.
 */
using UnityEngine;
using System;


/// <summary>
/// Rotates node on spawn
/// </summary>
public class StartWithRotationOffset : RandomListener
{

    public float zOffset = 0;

    public override void Randomize(System.Random rand) {
        float rot = rigidbody2D.rotation;
        rigidbody2D.MoveRotation(rot + OFCRandom.RandomFloatRange(-zOffset, zOffset, rand));
    }
}
