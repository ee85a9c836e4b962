using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A node the runner lands on: round (its collider) or along its spline. Carries time capsules.
/// </summary>
public class Node : MonoBehaviour, IComparable<Node> {
    private const float capsuleChance = 0.35f;

    public Spline spline;
    public bool flipped;
    public float Size;
    public bool scalable;
    public float minScalableSize;
    public float maxScalableSize;
    public bool isRare;
    public bool isUnique;
    public UniqueNodeID UniqueIdentifier;
    public Renderer Renderer;

    [HideInInspector] public int GridX;
    [HideInInspector] public int GridY;
    [HideInInspector] public int IndexInSquare;
    [HideInInspector] public bool LeftByPlayer;

    private List<TimeCapsule> capsules = new List<TimeCapsule>();
    private float lastParam = -1f;

    public int CompareTo(Node other) {
        return Size.CompareTo(other.Size);
    }

    public void InitRandomizers(System.Random rand) {
        foreach (RandomListener l in GetComponentsInChildren<RandomListener>())
            l.Randomize(rand);
        // A pooled node drops the capsules of its last spawn.
        foreach (TimeCapsule c in capsules)
            PoolManager.Pools["Objects"].Despawn(c.transform);
        capsules.Clear();
        LeftByPlayer = false;
        if (rand.NextDouble() < capsuleChance)
            StartCoroutine(PlaceCapsules(new System.Random(rand.Next())));
    }

    // Waits a frame so the Spawner's scaling is applied before the surface is measured.
    private IEnumerator PlaceCapsules(System.Random rand) {
        yield return null;
        int count = rand.Next(1, 4);
        for (int i = 0; i < count; i++) {
            float param = (float)rand.NextDouble();
            Vector3 pos;
            if (spline != null) {
                pos = spline.GetPositionOnSpline(param);
            } else {
                // Where a runner at this param stands (see BasePlayer.SurfacedUpdate).
                float a = Mathf.PI * 2f * param + Mathf.Deg2Rad * rigidbody2D.rotation;
                Bounds b = collider2D.bounds;
                pos = b.center + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * (b.extents.x + 3.45f);
            }
            Transform t = PoolManager.Pools["Objects"].Spawn(PoolManager.Pools["Objects"].prefabs["TimeCapsule"], pos, Quaternion.identity);
            TimeCapsule c = t.GetComponent<TimeCapsule>();
            c.PositionParam = param;
            c.Scale = OFCRandom.RandomFloatRange(1f, 3f, rand);
            t.parent = transform;
            capsules.Add(c);
        }
    }

    public void PlayerSurfaced(bool localPlayer) {
        if (localPlayer)
            lastParam = -1f;
    }

    public void PlayerLeft(bool localPlayer) {
        if (localPlayer)
            LeftByPlayer = true;
    }

    // Called each physics step for the local runner: collects the capsules passed since the last step.
    public void PlayerSurfacedUpdate(BasePlayer player) {
        float p = player.positionParam;
        if (lastParam >= 0f) {
            float step = Mathf.Repeat(p - lastParam + 0.5f, 1f) - 0.5f;
            for (int i = capsules.Count - 1; i >= 0; i--) {
                float o = Mathf.Repeat(capsules[i].PositionParam - lastParam + 0.5f, 1f) - 0.5f;
                if (step >= 0f ? (o >= 0f && o <= step) : (o <= 0f && o >= step)) {
                    TimeCapsule c = capsules[i];
                    capsules.RemoveAt(i);
                    player.CollectTimeCapsule(c);
                }
            }
        }
        lastParam = p;
    }
}
