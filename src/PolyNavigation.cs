using UnityEngine;

/// <summary>
/// Keeps a driven object inside the drivable zones, the colliders on the layers of a mask.
/// </summary>
public static class PolyNavigation {

    /// <summary>
    /// Where the way from 'from' to 'target' is limited by the zones. A target inside a zone
    /// comes back as it is (distance 0). Otherwise the hit is where the line from the target back
    /// to 'from' enters a zone: its normal points out toward the target and its distance is how
    /// far the target lies beyond the edge. No collider means no zone lies on the way.
    /// </summary>
    public static RaycastHit2D GetLimitedDestinationInPolygon(Vector3 target, Vector3 from, int mask) {
        RaycastHit2D inside = Physics2D.Raycast(target, Vector2.zero, Mathf.Infinity, mask);
        if (inside.collider != null) {
            return inside;
        }

        return Physics2D.Linecast(target, from, mask);
    }

    /// <summary>
    /// The next position from 'position' toward a hit of GetLimitedDestinationInPolygon. It goes
    /// normalSpeed of the way to the destination, stopping margin inside the edge; when the target
    /// lay beyond the edge it also slides along the edge by slideSpeed of the target's offset
    /// along it, and a slide that would leave the zones stops at the edge.
    /// </summary>
    public static Vector3 GetSlidedDestinationInPolygon(Vector3 position, RaycastHit2D hit, float normalSpeed, float slideSpeed, float margin, int mask) {
        if (hit.collider == null) {
            return position;
        }

        Vector2 start = position;
        if (hit.distance <= 0) {
            Vector2 inside = Vector2.Lerp(start, hit.point, normalSpeed);
            return new Vector3(inside.x, inside.y, position.z);
        }

        Vector2 limit = hit.point - hit.normal * margin;
        Vector2 destination = Vector2.Lerp(start, limit, normalSpeed);

        Vector2 toEdge = hit.point - start;
        if (toEdge.magnitude > 0) {
            Vector2 target = hit.point + toEdge.normalized * hit.distance;
            Vector2 tangent = new Vector2(-hit.normal.y, hit.normal.x);
            Vector2 offset = target - hit.point;
            float along = offset.x * tangent.x + offset.y * tangent.y;
            destination += tangent * (along * slideSpeed);
        }

        if (Physics2D.Raycast(destination, Vector2.zero, Mathf.Infinity, mask).collider == null) {
            RaycastHit2D edge = Physics2D.Linecast(destination, start, mask);
            destination = edge.collider != null ? edge.point - edge.normal * margin : start;
        }

        return new Vector3(destination.x, destination.y, position.z);
    }
}
