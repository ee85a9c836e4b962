using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One grid square: the node places Grid.Fill made and what the Spawner spawned from them.
/// x, y is the lower left corner in world units.
/// </summary>
public class Square {
    public int x;
    public int y;
    public int GridX;
    public int GridY;
    public System.Random Rand;

    public List<AbstractNode> UnspawnedNodes;
    public List<Node> SpawnedNodes;
    public List<Transform> SpawnedBounds;
    public List<Transform> SpawnedTransforms;
    public int CurSpawnIndex;
    public bool Spawned;
    public bool SpawnedLinks;
    public Square BoundsSquare;
    public bool HasSpawnedUniqueNode;
    public bool HasSpawnedRare;
    public int EnemiesInSquare;

    public Square(int x, int y, int gridX, int gridY) {
        this.x = x;
        this.y = y;
        GridX = gridX;
        GridY = gridY;
    }

    public void Init() {
        UnspawnedNodes = new List<AbstractNode>();
        SpawnedNodes = new List<Node>();
        SpawnedTransforms = new List<Transform>();
        CurSpawnIndex = 0;
    }
}
