/*
 * Checks the GraphCollection Dijkstra on two small hand-built graphs: one where a three-hop detour
 * is cheaper than a direct edge, and one where the target cannot be reached. Weights are given
 * with AddNeighbour, and the search receives the node list explicitly.
 */
using System.Collections.Generic;
using System.Linq;
using GraphCollection;
using Xunit;

namespace Dollhouse.Tests
{
    public class GraphTests
    {
        [Fact]
        public void DijkstraTakesTheShorterDetourOverTheDirectRoad()
        {
            var a = new GraphNode<string>("a");
            var b = new GraphNode<string>("b");
            var c = new GraphNode<string>("c");
            var d = new GraphNode<string>("d");
            // The direct edge a–d costs 10, while a–b–c–d costs 2+2+2 = 6. So the path takes the
            // detour and d's TentativeDistance ends at 6.
            a.AddNeighbour(d, 10);
            a.AddNeighbour(b, 2);
            b.AddNeighbour(c, 2);
            c.AddNeighbour(d, 2);
            var nodes = new List<GraphNode<string>> { a, b, c, d };

            var path = new Dijkstra<string>(nodes).FindShortestPathBetween(a, d);

            Assert.Equal(new[] { "a", "b", "c", "d" }, path.Select(n => n.Value));
            Assert.Equal(6, d.TentativeDistance);
        }

        [Fact]
        public void DijkstraFindsNoPathToAnUnlinkedNode()
        {
            var a = new GraphNode<int>(1);
            var b = new GraphNode<int>(2);
            // The only edge runs from b to a, and the test expects a search from a to b to return
            // an empty path.
            b.AddNeighbour(a, 1);

            Assert.Empty(new Dijkstra<int>(new List<GraphNode<int>> { a, b }).FindShortestPathBetween(a, b));
        }
    }
}
