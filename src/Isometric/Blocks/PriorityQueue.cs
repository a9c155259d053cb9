/*
 * Keeps the items in a list laid out as a binary heap, where index i has children 2i+1 and 2i+2
 * and the smallest item stays at items[0]. Push sifts a new item up from the end, and Pop moves
 * the last item to the root and sifts it down.
 */
using System.Collections.Generic;

namespace Isometric.Blocks
{
    /// <summary>
    /// Binary min-heap ordered by the given comparer: Pop returns the smallest item.
    /// </summary>
    public class PriorityQueue<T>
    {
        private List<T> items = new List<T>();
        private IComparer<T> comparer;

        public PriorityQueue(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public void Push(T item)
        {
            int i = this.items.Count;
            this.items.Add(item);
            while (i > 0)
            {
                // Indexes 5 and 6 both give parent 2.
                int parent = (i - 1) / 2;
                // A tie stops the climb, so equal items are not swapped.
                if (this.comparer.Compare(this.items[i], this.items[parent]) >= 0) break;
                T tmp = this.items[i]; this.items[i] = this.items[parent]; this.items[parent] = tmp;
                i = parent;
            }
        }

        public T Pop()
        {
            // On an empty queue the list indexer throws here.
            T top = this.items[0];
            int last = this.items.Count - 1;
            // With one item, last is 0: the item is copied onto itself and removed, and the loop
            // below ends at once on an empty list.
            this.items[0] = this.items[last];
            this.items.RemoveAt(last);
            int i = 0;
            while (true)
            {
                int left = 2 * i + 1, right = left + 1, min = i;
                // Swapping with the smaller child keeps the moved item no larger than its new
                // sibling.
                if (left < this.items.Count && this.comparer.Compare(this.items[left], this.items[min]) < 0) min = left;
                if (right < this.items.Count && this.comparer.Compare(this.items[right], this.items[min]) < 0) min = right;
                if (min == i) break;
                T tmp = this.items[i]; this.items[i] = this.items[min]; this.items[min] = tmp;
                i = min;
            }
            return top;
        }
    }
}
