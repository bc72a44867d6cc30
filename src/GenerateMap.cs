using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the town map: rows and columns of islands with roads between them. In Awake it
/// builds the vMapGrid that the pathfinding searches and the road lines the car snaps to: one
/// PathLine from each road crossing to the next, linked to the lines that meet it at each end.
/// </summary>
public class GenerateMap : MonoBehaviour {

    /// <summary>
    /// One end of a road line.
    /// </summary>
    public class PathPoint {
        public Vector3 pos;
        public PathLine parentLine;

        public PathPoint(Vector3 pos, PathLine parentLine) {
            this.pos = pos;
            this.parentLine = parentLine;
        }
    }

    /// <summary>
    /// A straight piece of road between two crossings.
    /// </summary>
    public class PathLine {
        public PathPoint start;
        public PathPoint end;

        /// <summary>
        /// The ends of the other lines that meet this one at its start and at its end.
        /// </summary>
        public List<PathPoint> startConnections = new List<PathPoint>();
        public List<PathPoint> endConnections = new List<PathPoint>();

        public PathLine(Vector3 start, Vector3 end) {
            this.start = new PathPoint(start, this);
            this.end = new PathPoint(end, this);
        }

        /// <summary>
        /// The point of the segment from a to b that is nearest to point.
        /// </summary>
        public static Vector3 ProjectPointOnLineSegment(Vector3 a, Vector3 b, Vector3 point) {
            Vector3 line = b - a;
            float lengthSquared = line.x * line.x + line.y * line.y + line.z * line.z;
            if (lengthSquared == 0) {
                return a;
            }

            Vector3 toPoint = point - a;
            float t = (toPoint.x * line.x + toPoint.y * line.y + toPoint.z * line.z) / lengthSquared;
            return a + line * Mathf.Clamp01(t);
        }
    }

    public vMapPathfinding pathfinding;

    /// <summary>
    /// Islands across (x) and deep (z).
    /// </summary>
    public int columns = 3;
    public int rows = 3;

    /// <summary>
    /// Island size in world units; a road is three grid nodes wide.
    /// </summary>
    public float islandWidth = 4f;
    public float islandHeight = 4f;
    public float roadWidth = 3f;

    /// <summary>
    /// Around a crossing (200 to a world unit) the car keeps its line.
    /// </summary>
    public float intersectionRadius = 100f;

    [HideInInspector]
    public List<PathLine> processedLines = new List<PathLine>();

    [HideInInspector]
    public List<Vector3> intersectionPoints = new List<Vector3>();

    void Awake() {
        Generate();
    }

    /// <summary>
    /// vMapGrid walks a road every skip + 1 nodes, the node row or column of weight 0 being the
    /// lane; the grid is centred on x 0, z -1, and the lines are laid on those lanes.
    /// </summary>
    public void Generate() {
        vMapGrid grid = pathfinding.GetComponent<vMapGrid>();
        float diameter = grid.nodeRadius * 2;

        int skipX = Mathf.Max(3, Mathf.RoundToInt(islandWidth / diameter) + 2);
        int skipY = Mathf.Max(3, Mathf.RoundToInt(islandHeight / diameter) + 2);
        int gridWidth = columns * (skipX + 1) + 4;
        int gridHeight = rows * (skipY + 1) + 3;

        Vector3 origin = new Vector3(-(diameter * gridWidth - 1) / 2 - grid.nodeRadius,
                                     transform.position.y,
                                     -1 - (diameter * gridHeight - 1) / 2 - grid.nodeRadius);
        grid.CreateGrid(gridWidth, gridHeight, origin, skipX, skipY);

        // Lanes: column 1 and row 2, then every skip + 1 nodes.
        Vector3[,] crossings = new Vector3[columns + 1, rows + 1];
        intersectionPoints.Clear();
        for (int x = 0; x <= columns; x++) {
            for (int y = 0; y <= rows; y++) {
                crossings[x, y] = origin + Vector3.right * ((1 + x * (skipX + 1)) * diameter + grid.nodeRadius)
                                         + Vector3.forward * ((2 + y * (skipY + 1)) * diameter + grid.nodeRadius);
                intersectionPoints.Add(crossings[x, y]);
            }
        }

        processedLines.Clear();
        for (int x = 0; x <= columns; x++) {
            for (int y = 0; y <= rows; y++) {
                if (x < columns) {
                    processedLines.Add(new PathLine(crossings[x, y], crossings[x + 1, y]));
                }
                if (y < rows) {
                    processedLines.Add(new PathLine(crossings[x, y], crossings[x, y + 1]));
                }
            }
        }

        Connect();
    }

    /// <summary>
    /// Links every line end to the ends of the other lines at the same crossing.
    /// </summary>
    void Connect() {
        foreach (PathLine line in processedLines) {
            foreach (PathLine other in processedLines) {
                if (other == line) {
                    continue;
                }

                foreach (PathPoint point in new PathPoint[] { other.start, other.end }) {
                    if (point.pos == line.start.pos) {
                        line.startConnections.Add(point);
                    } else if (point.pos == line.end.pos) {
                        line.endConnections.Add(point);
                    }
                }
            }
        }
    }
}
