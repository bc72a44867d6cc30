/*
 * Orders graph nodes by TentativeDistance in ascending order, returning 1, -1 or 0, so a sort puts
 * the node with the smallest tentative distance first.
 */
namespace GraphCollection
{
    using System.Collections.Generic;


    class CompareNeighbour<T> : IComparer<GraphNode<T>>
    {

        public CompareNeighbour() { }

        public int Compare(GraphNode<T> x, GraphNode<T> y)
        {
            if (x.TentativeDistance > y.TentativeDistance)
            {
                return 1;
            }

            if (x.TentativeDistance < y.TentativeDistance)
            {
                return -1;
            }

            return 0;
        }
    }
}
