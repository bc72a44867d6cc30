/*
 * Shortest paths over a graph of GraphNodes by Dijkstra's algorithm. Every search starts the
 * graph's tentative distances afresh, pops the nearest unsettled node from a PriorityQueue ordered
 * by CompareNeighbour, and lowers the distances of its neighbours through it.
 */
namespace GraphCollection
{
    using System.Collections.Generic;

    public class Dijkstra<T>
    {
        private readonly List<GraphNode<T>> _nodes;

        public Dijkstra(List<GraphNode<T>> nodes)
        {
            _nodes = nodes;
        }

        /// <summary>
        /// The nodes from start to finish, both included; empty when finish cannot be reached.
        /// </summary>
        public IList<GraphNode<T>> FindShortestPathBetween(GraphNode<T> start, GraphNode<T> finish)
        {
            var previous = new Dictionary<GraphNode<T>, GraphNode<T>>();
            var settled = new HashSet<GraphNode<T>>();

            foreach (var node in _nodes)
            {
                node.TentativeDistance = int.MaxValue;
            }
            start.TentativeDistance = 0;

            IPriorityQueue<GraphNode<T>> queue = new PriorityQueue<GraphNode<T>>(new CompareNeighbour<T>());
            queue.Push(start);

            while (queue.Count > 0)
            {
                var current = queue.Pop();
                settled.Add(current);
                if (current == finish)
                {
                    break;
                }

                foreach (var neighbour in current.Neighbours)
                {
                    if (settled.Contains(neighbour.Key))
                    {
                        continue;
                    }

                    int distance = current.TentativeDistance + neighbour.Value;
                    if (distance < neighbour.Key.TentativeDistance)
                    {
                        neighbour.Key.TentativeDistance = distance;
                        previous[neighbour.Key] = current;
                        if (!queue.Contains(neighbour.Key))
                        {
                            queue.Push(neighbour.Key);
                        }
                    }
                }
            }

            var path = new List<GraphNode<T>>();
            if (finish != start && !previous.ContainsKey(finish))
            {
                return path;
            }

            for (var node = finish; node != null; previous.TryGetValue(node, out node))
            {
                path.Insert(0, node);
            }

            return path;
        }
    }
}
