/*
 * Registers a pre-placed start node in grid square (0, 0) one frame after it starts and gives it
 * falling behaviour seeded from the tile seed at (0, Index). In OneNode mode only the object named
 * "rock10" survives; it is doubled in size, spun and left without FallingNode. Despawning destroys
 * the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StartNode : MonoBehaviour
{
    public int Index = 0;

	IEnumerator Start () {
        
        if (GameSettings.CurrentMode == GameMode.OneNode) {
            if (this.gameObject.name != "rock10") {
                Destroy(gameObject);
                yield break;
            }
            transform.localScale *= 2;
            gameObject.AddComponent<Rotate>().zSpeed = 15;
        }

        yield return null;
        Square sqr = Game.grid.GetSquareFromGridPosition(0, 0);
        Node node = GetComponent<Node>();
        sqr.SpawnedNodes.Add(node);
        System.Random rand = new System.Random(Game.GameRandomizer.GetTileSeed(0, Index));

        
        if (GameSettings.CurrentMode == GameMode.OneNode)
            yield break;

        FallingNode fallingNode = gameObject.AddComponent<FallingNode>();
        fallingNode.node = node;
        fallingNode.SetBaseRotation();
        // Spin is off only in SecretB.
        fallingNode.Init(rand, node.Renderer, GameSettings.CurrentMode != GameMode.SecretB); // spin
	}

    private void OnDespawned() {
        Destroy(this.gameObject);
    }
}
