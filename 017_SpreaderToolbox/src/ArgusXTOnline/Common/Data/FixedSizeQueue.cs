using System.Collections;
using System.Collections.Generic;

namespace SpreaderToolbox.ArgusXTOnline.Common.Data;

/// <summary>
/// A queue of at most <c>capacity</c> items: enqueueing onto a full queue drops the oldest item.
/// Enumerates oldest first.
/// </summary>
public class FixedSizeQueue<T> : IEnumerable<T>
{
    private readonly Queue<T> _items;

    public FixedSizeQueue(int capacity)
    {
        Capacity = capacity;
        _items = new Queue<T>(capacity);
    }

    public int Capacity { get; }

    public int Count => _items.Count;

    public bool IsFull => _items.Count >= Capacity;

    public void Enqueue(T item)
    {
        while (IsFull)
            _items.Dequeue();
        _items.Enqueue(item);
    }

    public void Clear() => _items.Clear();

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
