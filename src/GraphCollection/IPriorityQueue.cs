/*
 * A queue that hands out its items smallest first.
 */
namespace GraphCollection
{
    public interface IPriorityQueue<T>
    {
        int Count { get; }

        void Push(T item);

        T Pop();

        bool Contains(T item);
    }
}
