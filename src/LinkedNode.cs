/*
 * Links nodes in neighbouring squares with electric lines that kill the local player. InitSquare
 * is called for a spawned square and, for each node whose LinkedNode names a direction, points it
 * at the nearest live node in that neighbouring square; squares off the grid give no link. Each
 * frame Update shows the line only while its target is active and tests the player against it.
 */
using UnityEngine;

/// <summary>
/// An electric link from this node to the nearest node of the neighbouring square its LinkType
/// names. The local player crossing it dies by electricity.
/// </summary>
public class LinkedNode : MonoBehaviour {
    public SquareLinkType LinkType;
    public LineRenderer Line;
    private Node Target;

    // Links the square's linked nodes; waits (SpawnedLinks stays false) until a neighbour has spawned.
    public static void InitSquare(Square square) {
        foreach (Node n in square.SpawnedNodes) {
            LinkedNode link = n ? n.GetComponent<LinkedNode>() : null;
            if (link == null || link.LinkType == SquareLinkType.None)
                continue;
            int x = square.GridX, y = square.GridY;
            switch (link.LinkType) {
                case SquareLinkType.Left: x--; break;
                case SquareLinkType.Right: x++; break;
                case SquareLinkType.Up: y++; break;
                case SquareLinkType.Down: y--; break;
            }
            Square other = Game.grid.GetSquareFromGridPosition(x, y);
            // Cleared first, so an off-grid direction leaves no target and a repeated call does
            // not keep an old one.
            link.Target = null;
            if (other == null)
                continue;
            if (!other.Spawned)
                return;
            float best = float.MaxValue;
            foreach (Node m in other.SpawnedNodes) {
                // Nodes already destroyed in the neighbour are skipped.
                if (!m)
                    continue;
                float d = (m.transform.position - n.transform.position).magnitude;
                if (d < best) {
                    best = d;
                    link.Target = m;
                }
            }
        }
        square.SpawnedLinks = true;
    }

    void Update() {
        bool on = Target && Target.gameObject.activeInHierarchy;
        if (Line) {
            Line.enabled = on;
            Line.SetPosition(0, transform.position);
            // With no live target both ends sit on this node, so no old segment stays drawn.
            Line.SetPosition(1, on ? Target.transform.position : transform.position);
        }
        LocalPlayer player = Game.player as LocalPlayer;
        if (on && player && PlayerLineIntersection.Intersects(transform.position, Target.transform.position)) {
            player.Die("death_electricity");
            // Records that this death kind has happened, under a key per kind.
            PlayerPrefs.SetInt("death_" + DeathAchievements.Electricity, 1);
        }
    }

    void OnDespawned() {
        Target = null;
    }
}
