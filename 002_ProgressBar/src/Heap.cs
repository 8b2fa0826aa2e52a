using System;

/// <summary>
/// An item that keeps its own place in a Heap.
/// </summary>
public interface IHeapItem<T> : IComparable<T>
{
    /// <summary>The item's index in the heap's array.</summary>
    int HeapIndex { get; set; }
}

/// <summary>
/// A binary min-heap: RemoveFirst takes the item that compares lowest (A*'s open set).
/// </summary>
public class Heap<T> where T : class, IHeapItem<T>
{
    private readonly T[] _items;

    /// <summary>Holds at most capacity items at once.</summary>
    public Heap(int capacity)
    {
        _items = new T[capacity];
    }

    /// <summary>Number of items in the heap.</summary>
    public int Count { get; private set; }

    /// <summary>Adds the item in its place.</summary>
    public void Add(T item)
    {
        item.HeapIndex = Count;
        _items[Count++] = item;
        SortUp(item);
    }

    /// <summary>Removes and returns the lowest item.</summary>
    public T RemoveFirst()
    {
        T first = _items[0];
        T last = _items[--Count];
        _items[0] = last;
        last.HeapIndex = 0;
        SortDown(last);
        return first;
    }

    /// <summary>Moves the item up after its cost has fallen.</summary>
    public void UpdateItem(T item)
    {
        SortUp(item);
    }

    /// <summary>True if the item is in the heap now.</summary>
    public bool Contains(T item)
    {
        int i = item.HeapIndex;
        return i >= 0 && i < Count && ReferenceEquals(_items[i], item);
    }

    private void SortUp(T item)
    {
        while (item.HeapIndex > 0)
        {
            T parent = _items[(item.HeapIndex - 1) / 2];
            if (item.CompareTo(parent) >= 0) return;
            Swap(item, parent);
        }
    }

    private void SortDown(T item)
    {
        while (true)
        {
            int left = item.HeapIndex * 2 + 1, right = left + 1;
            if (left >= Count) return;
            T child = right < Count && _items[right].CompareTo(_items[left]) < 0 ? _items[right] : _items[left];
            if (child.CompareTo(item) >= 0) return;
            Swap(item, child);
        }
    }

    private void Swap(T a, T b)
    {
        int i = a.HeapIndex;
        _items[i] = b;
        _items[b.HeapIndex] = a;
        a.HeapIndex = b.HeapIndex;
        b.HeapIndex = i;
    }
}
