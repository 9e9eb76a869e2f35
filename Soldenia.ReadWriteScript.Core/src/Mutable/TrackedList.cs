/*
 * Extends List<T> so that additions, removals and reordering raise events, and so that items
 * implementing IDeletable leave the list when their OnDelete fires. Each mutating member hides the
 * List<T> member with new, updates the subscription to the item's OnDelete, raises ItemAdded or
 * ItemRemoved, and calls the base list. Reorders raise OrderChanged instead and leave
 * subscriptions alone. Because these members hide rather than override, calls made through a
 * List<T> or interface reference reach the base methods and raise nothing. Sorting builds a
 * deferred LINQ ordering over the list that can be written back through Replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class TrackedList<T> : List<T>
{
    public event EventHandler<ValueChangedArgs<T>>? ItemAdded;
    public event EventHandler<ValueChangedArgs<T>>? ItemRemoved;
    /// <summary>
    /// OrderChanged carries the list itself rather than any single item.
    /// </summary>
    public event EventHandler<ValueChangedArgs<TrackedList<T>>>? OrderChanged;

    /// <summary>
    /// Handlers run after the item is already in the list. An item added twice is subscribed twice.
    /// </summary>
    public new void Add(T item)
    {
        base.Add(item);
        switch (item)
        {
            case IDeletable<ValueChangedArgs<T>> del:
                del.OnDelete += Item_OnDelete;
                break;
        }

        ItemAdded?.Invoke(this, new ValueChangedArgs<T>(item));
    }

    /// <summary>
    /// Removes the value carried in the event args, meaning the first equal occurrence. It goes
    /// through Remove, so ItemRemoved fires and one subscription is dropped.
    /// </summary>
    private void Item_OnDelete(object? sender, ValueChangedArgs<T> e)
    {
        Remove(e.NewValue);
    }

    /// <summary>
    /// Every item's ItemRemoved fires while the list is still full. The base clear waits until
    /// after the loop, because removing inside the foreach would invalidate the enumerator.
    /// </summary>
    public new void Clear()
    {
        foreach (var item in this)
        {
            switch (item)
            {
                case IDeletable<ValueChangedArgs<T>> del:
                    del.OnDelete -= Item_OnDelete;
                    break;
            }

            ItemRemoved?.Invoke(this, new ValueChangedArgs<T>(item));
        }

        base.Clear();
    }

    public new void Insert(int index, T item)
    {
        base.Insert(index, item);
        switch (item)
        {
            case IDeletable<ValueChangedArgs<T>> del:
                del.OnDelete += Item_OnDelete;
                break;
        }

        ItemAdded?.Invoke(this, new ValueChangedArgs<T>(item));
    }

    /// <summary>
    /// A sequence that is not already an ICollection&lt;T&gt; is copied first, so that the insert
    /// and the events below both read the same items.
    /// </summary>
    public new void InsertRange(int index, IEnumerable<T> collection)
    {
        var items = collection as ICollection<T> ?? new List<T>(collection);
        base.InsertRange(index, items);
        foreach (var item in items)
        {
            switch (item)
            {
                case IDeletable<ValueChangedArgs<T>> del:
                    del.OnDelete += Item_OnDelete;
                    break;
            }

            ItemAdded?.Invoke(this, new ValueChangedArgs<T>(item));
        }
    }

    /// <summary>
    /// Returns false without any event when the item is absent. Otherwise ItemRemoved fires after
    /// the item has left the list.
    /// </summary>
    public new bool Remove(T item)
    {
        if (!base.Remove(item))
            return false;
        switch (item)
        {
            case IDeletable<ValueChangedArgs<T>> del:
                del.OnDelete -= Item_OnDelete;
                break;
        }

        ItemRemoved?.Invoke(this, new ValueChangedArgs<T>(item));
        return true;
    }

    public new int RemoveAll(Predicate<T> predicate)
    {
        // Matches are copied to an array before removal so the list is not changed while being
        // enumerated. Each one goes through Remove, so events fire one by one; for [a, b, a] with
        // a predicate matching a, two Removes succeed and 2 is returned.
        return this.Where(t => predicate(t)).ToArray().Sum(t => Remove(t) ? 1 : 0);
    }

    /// <summary>
    /// Unlike Remove, ItemRemoved fires before the base removal, so handlers still see the item at
    /// its index. An out-of-range index throws from the indexer before any handler runs.
    /// </summary>
    public new void RemoveAt(int index)
    {
        var item = this[index];
        switch (item)
        {
            case IDeletable<ValueChangedArgs<T>> del:
                del.OnDelete -= Item_OnDelete;
                break;
        }

        ItemRemoved?.Invoke(this, new ValueChangedArgs<T>(item));
        base.RemoveAt(index);
    }

    public new void RemoveRange(int index, int count)
    {
        // GetRange validates index and count and copies the items, so the events fire from that
        // copy before the base removal.
        var items = GetRange(index, count);
        foreach (var item in items)
        {
            switch (item)
            {
                case IDeletable<ValueChangedArgs<T>> del:
                    del.OnDelete -= Item_OnDelete;
                    break;
            }

            ItemRemoved?.Invoke(this, new ValueChangedArgs<T>(item));
        }

        base.RemoveRange(index, count);
    }

    public new T this[int index]
    {
        get => base[index];
        set
        {
            // Setting an equal value does nothing. Otherwise the old item is unsubscribed and
            // reported removed, and the new one is subscribed and reported added; both handlers
            // run before the slot actually changes.
            if (Equals(this[index], value))
                return;
            var item = this[index];
            switch (item)
            {
                case IDeletable<ValueChangedArgs<T>> del:
                    del.OnDelete -= Item_OnDelete;
                    break;
            }

            ItemRemoved?.Invoke(this, new ValueChangedArgs<T>(item));

            switch (value)
            {
                case IDeletable<ValueChangedArgs<T>> delv:
                    delv.OnDelete += Item_OnDelete;
                    break;
            }

            ItemAdded?.Invoke(this, new ValueChangedArgs<T>(value));
            base[index] = value;
        }
    }

    /// <summary>
    /// Unlike Add, ItemAdded fires for each item before any of them is in the list.
    /// </summary>
    public new void AddRange(IEnumerable<T> values)
    {
        var items = values as IList<T> ?? new List<T>(values);
        foreach (var item in items)
        {
            ItemAdded?.Invoke(this, new ValueChangedArgs<T>(item));
            switch (item)
            {
                case IDeletable<ValueChangedArgs<T>> del:
                    del.OnDelete += Item_OnDelete;
                    break;
            }
        }

        base.AddRange(items);
    }

    /// <summary>
    /// Raises OrderChanged even when reversing leaves the order unchanged, such as on an empty
    /// list.
    /// </summary>
    public new void Reverse()
    {
        base.Reverse();
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    public new void Reverse(int start, int end)
    {
        // Both arguments go unchanged to List<T>.Reverse(index, count).
        base.Reverse(start, end);
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    /// <summary>
    /// Returns a deferred ordering, and the list stays untouched until SaveToTrackedList is called
    /// on the result.
    /// </summary>
    public Sorting SortBy<TKey>(Func<T, TKey> keySelector)
    {
        return new Sorting(this, a => a.OrderBy(keySelector));
    }

    private static Comparison<T> GetComparer<TKey>(Func<T, TKey?> keySelector)
    {
        return (a1, a2) => Comparer<TKey?>.Default.Compare(keySelector(a1), keySelector(a2));
    }

    public new void Sort()
    {
        // Skips both the sort and OrderChanged when the list is already in order under the default
        // comparer.
        if (IsSorted(this, Comparer<T>.Default.Compare))
            return;
        base.Sort();
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    public new void Sort(Comparison<T> comparison)
    {
        if (IsSorted(this, comparison.Invoke))
            return;
        base.Sort(comparison);
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    public new void Sort(IComparer<T> comparer)
    {
        if (IsSorted(this, comparer.Compare))
            return;
        base.Sort(comparer);
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    public new void Sort(int index, int count, IComparer<T> comparer)
    {
        // Only the given range is checked, using a copy taken with GetRange.
        if (IsSorted(GetRange(index, count), comparer.Compare))
            return;
        base.Sort(index, count, comparer);
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    /// <summary>
    /// A pair counts as out of order only when the comparison is positive, so equal neighbours
    /// pass; [1, 2, 2, 3] counts as sorted.
    /// </summary>
    public static bool IsSorted(IList<T> list, Func<T, T, int> orderFunc)
    {
        return IsSorted(list, (arg1, arg2) => orderFunc(arg1, arg2) > 0);
    }

    public static bool IsSorted(IList<T> list, Func<T, T, bool> isOutOfOrder)
    {
        // Empty and single-item lists count as sorted because the loop never runs.
        for (var i = 1; i < list.Count; i++)
        {
            if (isOutOfOrder(list[i - 1], list[i])) return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false when both arguments are the same reference, or when either is missing because
    /// IndexOf then gives -1. Otherwise the first equal occurrences are used.
    /// </summary>
    public bool MoveTo(T target, T position) =>
        !ReferenceEquals(target, position) && MoveIndexOfToIndexOf(IndexOf(target), IndexOf(position));

    /// <summary>
    /// positionIndex is where the item lands after its own removal. In [a, b, c, d], moving 0 to 2
    /// removes a to give [b, c, d], then inserts at 2 to give [b, c, a, d]. Base methods are used,
    /// so no ItemAdded or ItemRemoved fires and the item's OnDelete subscription stays.
    /// </summary>
    public bool MoveIndexOfToIndexOf(int targetIndex, int positionIndex)
    {
        if (!IsInRange(targetIndex))
            return false;

        if (!IsInRange(positionIndex))
            return false;

        var item = this[targetIndex];
        base.RemoveAt(targetIndex);
        base.Insert(positionIndex, item);
        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
        return true;
    }

    private bool IsInRange(int targetIndex)
    {
        return targetIndex >= 0 && targetIndex < Count;
    }

    /// <summary>
    /// Writes a permutation of the current items back through the base indexer, raising only
    /// OrderChanged and leaving subscriptions as they are. Items are matched by sorting both
    /// sequences by hash code, and a mismatch throws ArgumentException before anything is written.
    /// An unchanged order returns without an event.
    /// </summary>
    private void Replace(IEnumerable<T> baseOrdering)
    {
        // Materialising first matters because baseOrdering from Sorting is a deferred query over
        // this same list, which the loop below overwrites.
        var baseOrder = baseOrdering.ToArray();
        if (baseOrder.SequenceEqual(this)) return;
        if (!baseOrder.OrderBy(a => a?.GetHashCode()).SequenceEqual(this.OrderBy(a => a?.GetHashCode())))
            throw new ArgumentException("baseOrdering must match List");
        for (var i = 0; i < Count; i++)
        {
            base[i] = baseOrder[i];
        }

        OrderChanged?.Invoke(this, new ValueChangedArgs<TrackedList<T>>(this));
    }

    /// <summary>
    /// Wraps an ordered LINQ sequence over the list. The ordering is evaluated each time it is
    /// enumerated, so it reflects the list's contents at that moment.
    /// </summary>
    public class Sorting : IOrderedEnumerable<T>
    {
        private readonly TrackedList<T> _list;
        private readonly IOrderedEnumerable<T> _baseOrdering;

        public Sorting(TrackedList<T> list, Func<TrackedList<T>, IOrderedEnumerable<T>> orderBy)
        {
            _list = list;
            _baseOrdering = orderBy(list);
        }

        private Sorting(TrackedList<T> list, IOrderedEnumerable<T> baseOrdering)
        {
            _list = list;
            _baseOrdering = baseOrdering;
        }

        public IOrderedEnumerable<T> CreateOrderedEnumerable<TKey>(Func<T, TKey> keySelector, IComparer<TKey>? comparer,
            bool descending)
        {
            return _baseOrdering.CreateOrderedEnumerable(keySelector, comparer, descending);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _baseOrdering.GetEnumerator();
        }

        public Sorting ThenBy<TKey>(Func<T, TKey> keySelector)
        {
            // Casting to IOrderedEnumerable makes LINQ's ThenBy call CreateOrderedEnumerable,
            // which extends _baseOrdering. The result is wrapped again so it can still be saved to
            // the same list.
            IOrderedEnumerable<T> source = this;
            return new Sorting(_list, source.ThenBy(keySelector));
        }

        /// <summary>
        /// Builds a separate list through Add, so items with OnDelete also subscribe to the new
        /// list.
        /// </summary>
        public TrackedList<T> ToTrackedList()
        {
            var list = new TrackedList<T>();
            foreach (var item in _baseOrdering)
                list.Add(item);
            return list;
        }

        public void SaveToTrackedList()
        {
            _list.Replace(_baseOrdering);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
