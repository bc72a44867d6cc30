/*
 * A list-backed queue that only appends on Push. On Pop it sorts the whole list with the comparer
 * and removes the first element, so each Pop returns the smallest item under that ordering.
 */
namespace GraphCollection
{
    using System.Collections.Generic;

    public class PriorityQueue<T> : IPriorityQueue<T>
    {
        private readonly List<T> _innerList;
        private readonly IComparer<T> _comparer;

        public PriorityQueue(IComparer<T> comparer = null)
        {
            _innerList = new List<T>();
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public int Count
        {
            get { return _innerList.Count; }
        }

        public void Push(T item)
        {
            _innerList.Add(item);;
        }

        public T Pop()
        {
            // An empty queue yields default(T), which is null for reference types, rather than
            // throwing.
            if (_innerList.Count <= 0)
            {
                return default(T);
            }

            Sort();

            var item = _innerList[0];

            _innerList.RemoveAt(0);

            return item;
        }

        public bool Contains(T item)
        {
            return _innerList.Contains(item);
        }

        void Sort()
        {
            _innerList.Sort(_comparer);
        }
    }
}
