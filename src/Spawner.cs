/*
 * Builds each grid square's nodes, enemies and danger areas, spread over frames. Start registers
 * the component as Game.spawner, destroying any second copy, and sorts the node prefabs into
 * scalable, unique and fixed-size lists, giving unique nodes a slot in a 9 by 10 table. It then
 * runs SpawnUpdate, which on a square's first visit creates bound circles and later spawns its
 * unspawned nodes one at a time through TrySpawn. Each node's own seed drives TrySpawn and
 * CheckAndSpawn, so the same node gives the same choices each time. After the first second only
 * spawnsPerFrame nodes are placed per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class Spawner : MonoBehaviour
{
    private int spawnsPerFrame = 1;

    public LayerMask LayerMask;
    private Collider2D[] allocArray = new Collider2D[10];
    private List<Node> fixedSizeNodes;
    private List<Node> scalableNodes;
    private List<string> uniqueSpawnedNodes;

    /// <summary>
    /// Fraction of the requested size a fixed node must exceed: a downMargin of 4 gives 0.96.
    /// </summary>
    private float countMargin;

    public float downMargin = 4f;
    public Transform BoundCirclePrefab;

    /// <summary>
    /// Indexed [column + 4, row]; TrySpawn reads it with the square's GridX + 4 and GridY - 1.
    /// </summary>
    public Node[,] UniqueNodePositions = new Node[9, 10];
    private List<Node> nodesForSize = new List<Node>();

    IEnumerator Start() {
        if (Game.spawner != null) {
            Destroy(this);
            yield break;
        }

        Game.spawner = this;
        countMargin = (100 - downMargin)/100;
        fixedSizeNodes = new List<Node>();
        scalableNodes = new List<Node>();
        uniqueSpawnedNodes = new List<string>();
        // Seeded by the current mode, so random unique placement repeats for every game in that
        // mode.
        System.Random baseRand = new System.Random((int)GameSettings.CurrentMode);
        yield return new WaitForFixedUpdate();
        foreach (Transform t in PoolManager.Pools["Nodes"].prefabs.Values) {
            Node n = t.GetComponent<Node>();
            if (n.scalable) {
                scalableNodes.Add(n);
            } else if (n.isUnique) {
                bool randomPos = true;
                if (GameSettings.UniqueNodeLibrary.ContainsKey(n.UniqueIdentifier)) {
                    Vector2 pos = GameSettings.UniqueNodeLibrary[n.UniqueIdentifier];
                    // Library positions are floored and shifted by 4; an occupied slot sends the
                    // node to random placement instead.
                    if (UniqueNodePositions[Mathf.FloorToInt(pos.x)+4, Mathf.FloorToInt(pos.y)] == null) {
                        randomPos = false;
                        UniqueNodePositions[Mathf.FloorToInt(pos.x)+4, Mathf.FloorToInt(pos.y)] = n;
                    }
                }
                if (randomPos) {
                    while (true) {
                        
                        // Rows 0 to 5 with widening column ranges (upper bound exclusive): row 0
                        // gives column 3 only, row 1 gives 2 to 4, rows 2 and 3 give 1 to 5, rows
                        // 4 and 5 give 0 to 6; draws repeat until a free slot is found.
                        int y = baseRand.Next(0, 6);
                        int x;
                        if (y == 0) {
                            x = baseRand.Next(3, 4);
                        } else if (y == 1) {
                            x = baseRand.Next(2, 5);
                        } else if (y == 2 || y == 3) {
                            x = baseRand.Next(1, 6);
                        } else {
                            x = baseRand.Next(0, 7);
                        }
                        
                        if (UniqueNodePositions[x, y] == null) {
                            UniqueNodePositions[x, y] = n;
                            break;
                        }
                    }
                }
            } else {
                fixedSizeNodes.Add(n);
            }
        }
        // GetBestNodeForSize stops its scan at the first node larger than the request, so it
        // depends on this order.
        fixedSizeNodes.Sort();

        StartCoroutine(SpawnUpdate());
    }

    public void GenerateBoundsForSquare(Square sqr) {
        sqr.SpawnedBounds = new List<Transform>();
        foreach (AbstractNode node in sqr.UnspawnedNodes) {
            if (node.size < GameSettings.NodeMinSize) {
                continue;
            }
            Transform boundsObject = PoolManager.Pools["Objects"].Spawn(BoundCirclePrefab);
            // Scale is the diameter: size 3 gives a scale of 6.
            boundsObject.localScale = Vector3.one * node.size*2;
            boundsObject.position = new Vector2(node.x, node.y);
            sqr.SpawnedBounds.Add(boundsObject);
        }
    }

    // We spawn nodes over multiple frames
    IEnumerator SpawnUpdate() {
        while (true) {
            int spawned = 0;
            foreach(Square square in Game.grid.SqrGrid) {

                // While Game.timer is at most 1 there is no cap, so the opening area fills at
                // once.
                if (spawned >= spawnsPerFrame && Game.timer > 1)
                    break;

                if (square.Spawned) {
                    if (!square.SpawnedLinks) {
                        LinkedNode.InitSquare(square);
                    }
                    continue;
                }

                // A square's first visit only creates bounds and skips spawning; its nodes start
                // on a later visit.
                if (square.SpawnedBounds == null) {
                    GenerateBoundsForSquare(square);
                    // When no square lies below, a temporary one seeded by its tile position is
                    // filled only to supply bound circles.
                    if (Game.grid.GetSquareFromGridPosition(square.GridX, square.GridY-1) == null) {
                        Square boundsSquare = new Square(square.x, square.y - Grid.N, square.GridX, square.GridY - 1);
                        System.Random r = new System.Random(Game.GameRandomizer.GetTileSeed(boundsSquare.x, boundsSquare.y));
                        boundsSquare.Rand = r;
                        boundsSquare.Init();
                        Game.grid.Fill(boundsSquare, GameSettings.SqrLevels, GameSettings.SqrRandomRange, GameSettings.SqrEdgeMargin, GameSettings.NodeMinSize, GameSettings.NodeMaxSize);
                        GenerateBoundsForSquare(boundsSquare);
                        square.BoundsSquare = boundsSquare;
                    }
                    continue;
                }

                // CurSpawnIndex persists on the square, so spawning resumes where the frame cap
                // stopped it.
                while(square.CurSpawnIndex < square.UnspawnedNodes.Count) {
                    if (spawned >= spawnsPerFrame && Game.timer > 1)
                        break;

                    spawned++;
                    TrySpawn(square.UnspawnedNodes[square.CurSpawnIndex], square);
                    square.CurSpawnIndex++;

                    if (square.CurSpawnIndex >= square.UnspawnedNodes.Count)
                        square.Spawned = true;
                }
            }
            yield return null;
        }
    }

    private void TrySpawn(AbstractNode node, Square sqr) {
        // Both generators derive from the node's seed, so its outcome is the same each time it is
        // spawned.
        System.Random r = new System.Random(node.Seed);
        System.Random baseRand = new System.Random(r.Next());
        // Distance is the floored grid-position length, e.g. (3, 4) gives 5; InverseLerp clamps
        // intensity to 0..1.
        int dist = Mathf.FloorToInt(new Vector2(sqr.GridX, sqr.GridY).magnitude);
        float intensity = Mathf.InverseLerp(0f, GameSettings.MaxIntensityDistance, dist);

        if (node.size > 0) {
            // Only GridX -4 to 4 and GridY 1 to 9 map into the table, and each square tries its
            // unique node only until one is placed.
            if (sqr.GridX > -5 && sqr.GridX < 5 && sqr.GridY > 0 && sqr.GridY < 10 && UniqueNodePositions[sqr.GridX+4, sqr.GridY-1] != null && !sqr.HasSpawnedUniqueNode) {
                CheckAndSpawn(sqr, new Vector2(node.x, node.y), node.size, baseRand, 4, true);
            } else if(sqr.EnemiesInSquare < 2 &&
                    node.size < 100 &&
                    dist >= GameSettings.LaserEnemyStartDistance &&
                    (float)r.NextDouble() < Mathf.Min(GameSettings.LaserEnemyBaseOccurance * intensity, 0.3f)) {
                // Enemies replace the node, at most two per square, with a chance capped at 0.3.
                Game.eventHandler.EnemySpawnCheck(new Vector2(node.x, node.y), baseRand, sqr);
                sqr.EnemiesInSquare++;
            } else {
                CheckAndSpawn(sqr, new Vector2(node.x, node.y), node.size, baseRand);
            }
            // Runs after any branch; the chance is capped at 0.12, and the area lands in the
            // middle 60 percent of the square with scale 70 to 125.
            if ((float)r.NextDouble() < Mathf.Min(GameSettings.DangerAreaBaseRate * intensity, 0.12f)) {
                Vector2 position = new Vector2(sqr.x, sqr.y) + new Vector2(OFCRandom.RandomFloatRange(Grid.N*0.2f, Grid.N*0.8f, r), OFCRandom.RandomFloatRange(Grid.N*0.2f, Grid.N*0.8f, r));
                Transform prefab = Game.library.DangerAreas[r.Next(0, Game.library.DangerAreas.Length)];
                Transform t = PoolManager.Pools["Objects"].Spawn(prefab, position, prefab.rotation);
                t.localEulerAngles = Vector3.forward*OFCRandom.RandomFloatRange(0f, 360f, r);
                t.localScale = Vector3.one * OFCRandom.RandomFloatRange(70f, 125f, r);
                sqr.SpawnedTransforms.Add(t);
            }
        }
    }

    private void CheckAndSpawn(Square sqr, Vector2 position, float radius, System.Random _rand, int maxIterations = 4, bool spawnUnique = false) {
        // Two generators are drawn from the caller's, one for choosing the prefab and one for
        // seeding the spawned node.
        System.Random r = new System.Random(_rand.Next());
        System.Random baseRand = new System.Random(_rand.Next());
        

        Node node = null;
        if (spawnUnique) {
            node = UniqueNodePositions[sqr.GridX + 4, sqr.GridY - 1];
            // A unique node larger than the slot is dropped for a normal pick; the flag stays
            // false, so later nodes in the square can try again.
            if (node.Size > radius) {
                node = null;
            } else {
                sqr.HasSpawnedUniqueNode = true;
            }
        }

        if (node == null) {
            // Rare nodes are offered only until the square has spawned one.
            node = GetBestNodeForSize((int)radius, r, !sqr.HasSpawnedRare);
        }

        if (node.Size < GameSettings.NodeMinSize && !node.isUnique)
            return;

        if (node.scalable && radius < node.minScalableSize)
            return;
        
        
        Transform nodeObject = PoolManager.Pools["Nodes"].Spawn(node.transform, position, node.transform.rotation);
        nodeObject.rigidbody2D.rotation = node.rigidbody2D.rotation;
        Node n = nodeObject.GetComponent<Node>();
        n.GridX = sqr.GridX;
        n.GridY = sqr.GridY;
        // The index is the count before adding, giving each node a distinct randomizer seed within
        // the square.
        n.IndexInSquare = sqr.SpawnedNodes.Count;
        n.InitRandomizers(new System.Random(baseRand.Next()+n.IndexInSquare));
        sqr.SpawnedNodes.Add(n);

        if (node.scalable) {
            radius = Mathf.Clamp(radius, node.minScalableSize, node.maxScalableSize);
            // Radius is clamped into the prefab's scalable range before scaling, e.g. range 10 to
            // 40 and radius 50 give 40, scaled 39.6.
            nodeObject.localScale = new Vector3(radius * 0.99f, radius * 0.99f, radius * 0.99f);
        }

        if (node.isRare) {
            sqr.HasSpawnedRare = true;
        }

    }

    /// <summary>
    /// Picks at random among fixed nodes whose Size lies in (size × countMargin, size], e.g. 48
    /// &lt; Size ≤ 50 for size 50; with none, a random scalable node; with neither, null.
    /// </summary>
    private Node GetBestNodeForSize(int size, System.Random inRand, bool canSpawnRare = true) {
        System.Random rand = new System.Random(inRand.Next());

        nodesForSize.Clear();
        for(int index = 0; index < fixedSizeNodes.Count; index++) {
            Node node = fixedSizeNodes[index];
            if (node.isRare && !canSpawnRare)
                continue;
            else if (node.isUnique && uniqueSpawnedNodes.Contains(node.name))
                continue;

            if (node.Size <= size) {
                if (size * countMargin < node.Size)
                    nodesForSize.Add(node);
                continue;
            }
            break;
        }
        
        Node returned = null;
        if (nodesForSize.Count != 0) {
            returned = nodesForSize[rand.Next(0, nodesForSize.Count)];
        } else if (scalableNodes.Count > 0) {
            returned = scalableNodes[rand.Next(0, scalableNodes.Count)];
        }
        
        return returned; 
    }

}
