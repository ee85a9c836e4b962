using UnityEngine;

/// <summary>
/// This script is responsible for calculating the smallest line segment the player can travel in when flying to represent itself for fast collision detection.
/// </summary>
public class PlayerLineIntersection : MonoBehaviour
{
    /// <summary>
    /// Player bottom position
    /// </summary>
    public static Vector3 pointA;

    /// <summary>
    /// Player uper position
    /// </summary>
    public static Vector3 pointB;

    /// <summary>
    /// Predetermined addiontional line segments
    /// </summary>
    public Transform AdditionalPointA;
    public static Vector3 pointC;

    /// <summary>
    /// Predetermined addiontional line segments
    /// </summary>
    public Transform AdditionalPointB;
    public static Vector3 pointD;

    /// <summary>
    /// Previous player position
    /// </summary>
    private Vector3 prevPos;

    /// <summary>
    /// Calculate the line segments for collision
    /// </summary>
    void Update()
    {
        Vector3 dir = (prevPos - transform.position).normalized;
        // The segment spans from the previous to the current position, extended by half the
        // collider height at each end, so fast movement between frames is still covered.
        pointA = transform.position - dir * collider2D.bounds.extents.y;
        pointB = prevPos + dir * collider2D.bounds.extents.y;

        pointC = AdditionalPointA.position;
        pointD = AdditionalPointB.position;

        prevPos = transform.position;
    }

    /// <summary>
    /// Check all collision
    /// </summary>
    /// <param name="a">Line start</param>
    /// <param name="b">Line end</param>
    public static bool Intersects(Vector2 a, Vector2 b)
    {
        // True if the given segment crosses either the movement segment or the fixed extra
        // segment.
        return Game.FasterLineSegmentIntersection(a, b, pointA, pointB) || Game.FasterLineSegmentIntersection(a, b, pointC, pointD);
    }
}
