/*
 * A node of the waypoint graph: a value, the nodes it leads to with the distance to each, and the
 * tentative distance Dijkstra keeps for it while searching.
 */
namespace GraphCollection
{
    using System.Collections.Generic;

    public class GraphNode<T>
    {
        private readonly Dictionary<GraphNode<T>, int> _neighbours;

        public GraphNode(T value)
        {
            Value = value;
            _neighbours = new Dictionary<GraphNode<T>, int>();
        }

        public T Value { get; private set; }

        public int TentativeDistance { get; set; }

        public IDictionary<GraphNode<T>, int> Neighbours
        {
            get { return _neighbours; }
        }

        /// <summary>
        /// A one-way link; adding the same neighbour again replaces its distance.
        /// </summary>
        public void AddNeighbour(GraphNode<T> neighbour, int distance)
        {
            _neighbours[neighbour] = distance;
        }
    }
}
