/*
 * FIFO queue backed by a linked list, so items can also be removed from the middle.
 */
using System.Collections.Generic;

namespace Game.Core.Types {
    public class QueueWithRemoving<T> {
        LinkedList<T> list = new LinkedList<T>();

        public QueueWithRemoving() { }

        public void Enqueue(T t) {
            list.AddLast(t);
        }

        /// <summary>
        /// On an empty queue, First is null, so both Dequeue and Peek throw a
        /// NullReferenceException.
        /// </summary>
        public T Dequeue() {
            var first = list.First.Value;
            list.RemoveFirst();
            return first;
        }

        public T Peek() {
            return list.First.Value;
        }

        /// <summary>
        /// Removes only the first occurrence and returns false if the item is absent.
        /// </summary>
        public bool Remove(T t) {
            return list.Remove(t);
        }

        public int Count {
            get { return list.Count; }
        }

        public bool Contains(T t) {
            return list.Contains(t);
        }
    }
}
