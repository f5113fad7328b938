/*
 * A binary heap over a fixed array: the item that compares greatest is always first. Each item keeps
 * its own slot in HeapIndex, so Contains and UpdateItem need no search. An item can still carry the
 * index of an earlier heap, so Contains also checks that the slot holds it.
 */
namespace Zenrovan.Collections
{
    /// <summary>
    /// A fixed size heap giving the greatest item first
    /// </summary>
    /// <typeparam name="T">The item type</typeparam>
    public class Heap<T> where T : IHeapItem<T>
    {
        private T[] items;
        private int count;

        public int Count { get { return count; } }

        public Heap(int maxSize)
        {
            items = new T[maxSize];
        }

        /// <summary>
        /// Adds the item in its place
        /// </summary>
        /// <param name="item">The item</param>
        public void Add(T item)
        {
            item.HeapIndex = count;
            items[count] = item;
            count++;
            SortUp(item);
        }

        /// <summary>
        /// Removes and gives the greatest item
        /// </summary>
        public T RemoveFirst()
        {
            T first = items[0];
            count--;
            items[0] = items[count];
            items[0].HeapIndex = 0;
            items[count] = default(T);
            if (count > 0)
            {
                SortDown(items[0]);
            }
            return first;
        }

        /// <summary>
        /// Moves an item up after it has grown
        /// </summary>
        /// <param name="item">The item</param>
        public void UpdateItem(T item)
        {
            SortUp(item);
        }

        public bool Contains(T item)
        {
            return item.HeapIndex >= 0 && item.HeapIndex < count && Equals(items[item.HeapIndex], item);
        }

        private void SortDown(T item)
        {
            while (true)
            {
                int left = item.HeapIndex * 2 + 1;
                int right = left + 1;
                if (left >= count)
                {
                    return;
                }

                int swapIndex = (right < count && items[right].CompareTo(items[left]) > 0) ? right : left;
                if (items[swapIndex].CompareTo(item) <= 0)
                {
                    return;
                }
                Swap(item, items[swapIndex]);
            }
        }

        private void SortUp(T item)
        {
            while (item.HeapIndex > 0)
            {
                T parent = items[(item.HeapIndex - 1) / 2];
                if (item.CompareTo(parent) <= 0)
                {
                    return;
                }
                Swap(item, parent);
            }
        }

        private void Swap(T a, T b)
        {
            items[a.HeapIndex] = b;
            items[b.HeapIndex] = a;
            int index = a.HeapIndex;
            a.HeapIndex = b.HeapIndex;
            b.HeapIndex = index;
        }
    }
}
