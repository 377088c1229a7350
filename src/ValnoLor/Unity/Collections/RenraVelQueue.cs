using System.Collections.Generic;

namespace ValnoLor.Unity.Collections
{
    /// <summary>
    /// A first-in first-out queue that can also show its last entry and all entries in order.
    /// </summary>
    public class RenraVelQueue<T>
    {
        private readonly LinkedList<T> items = new LinkedList<T>();

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary> Adds an item at the tail. </summary>
        public void Enqueue(T item)
        {
            items.AddLast(item);
        }

        /// <summary> Removes and returns the item at the head. </summary>
        public T Dequeue()
        {
            T item = items.First.Value;
            items.RemoveFirst();
            return item;
        }

        /// <summary> The item at the head, the next one to be dequeued. </summary>
        public T Peek()
        {
            return items.First.Value;
        }

        /// <summary> The item at the tail, the one enqueued last. </summary>
        public T PeekLastInLine()
        {
            return items.Last.Value;
        }

        /// <summary> A copy of the entries from head to tail, safe to use while the queue changes. </summary>
        public List<T> QueueOrderedList
        {
            get { return new List<T>(items); }
        }
    }
}
