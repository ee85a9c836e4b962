using UnityEngine;

/// <summary>
/// The prefabs the game spawns, wired in MainScene.
/// </summary>
public class GameLibrary : MonoBehaviour {
    public GameObject deathObj;
    public Transform[] DangerAreas;
    public GameObject Boulder;
    // A LineRenderer of two points: random lasers and side rays.
    public GameObject LaserLine;
    // Rotate, a kinematic Rigidbody2D and a LineRenderer (its beam along up).
    public Transform LaserEnemy;
}
