/*
 * Serializable map data saved as JSON: a version number that Awake compares, the background
 * texture name, buildings with a texture name, position and waypoint number, and waypoints with
 * their neighbor links.
 */
using System;
using UnityEngine;

[Serializable]
public class GPSMapData
{
    [SerializeField]
    public int version;
    public string mapTexture;
    public GPSBuildingData[] buildings;
    public GPSWaypointData[] waypoints;
}


[Serializable]
public class GPSBuildingData
{
    [SerializeField]
    public string texture;
    public Vector2 position;
    /// <summary>
    /// Index into the waypoints array of the waypoint that serves this building.
    /// </summary>
    public int waypoint;

    public GPSBuildingData(Vector2 _pos, string _tex)
    {
        position = _pos;
        texture = _tex;
    }
}

[Serializable]
public class GPSWaypointData
{
    [SerializeField]
    public Vector3 position;
    public int index;
    /// <summary>
    /// Links to other waypoints by array index, with cached distance and position.
    /// </summary>
    public WaypointNeighbor[] neighbors;

    public GPSWaypointData(Vector2 _pos)
    {
        // The z component becomes 0.
        this.position = _pos;
    }

    public void CalculateDistances(GPSWaypointData[] list)
    {
        for (int i = 0; i < neighbors.Length; i++)
        {
            // Stops once the loop index reaches the waypoint count, so at most that many neighbors
            // are updated.
            if (i >= list.Length)
                break;

            // The distance is 2D and ignores z; the neighbor's index must be within the list.
            neighbors[i].distance = Vector2.Distance(list[neighbors[i].index].position, position);
            neighbors[i].position = list[neighbors[i].index].position;
        }
    }

    [Serializable]
    public struct WaypointNeighbor
    {
        public int index;
        public float distance;
        public Vector3 position;

        public WaypointNeighbor(int _index, Vector2 _position, float _distance)
        {
            index = _index;
            distance = _distance;
            position = _position;
        }
    }
}
