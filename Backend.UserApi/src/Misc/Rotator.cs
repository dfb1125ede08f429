/*
 * Enumerates a list once, starting at a chosen index and wrapping round to the front, so each
 * position is visited once per pass. Offset counts steps from the start, and Index turns it into a
 * list position. Reset starts the pass over. Dispose drops the list, after which CurrentOrDefault
 * returns default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Backend.UserApi.Misc;

public sealed class Rotator<TItem> : IEnumerator<TItem>
{
    /// <summary>
    /// This is the caller's list itself, not a copy, so changes to it shift Count and positions
    /// mid-pass.
    /// </summary>
    private List<TItem> items;

    public Rotator(List<TItem> items, int startIndex)
    {
        Check.NotNull(items, "items");
        this.items = items;
        StartIndex = startIndex;
    }

    private int StartIndex { get; }

    /// <summary>
    /// -1 means MoveNext has not been called yet.
    /// </summary>
    private int Offset { get; set; } = -1;

    #region Class Properties

    public int Index
    {
        get
        {
            CheckDisposed();

            if (Offset == -1)
            {
                throw new ArgumentOutOfRangeException("Index", "Call MoveNext first.");
            }

            if (Offset >= items.Count)
            {
                throw new ArgumentOutOfRangeException("Index", "Index is out of range.");
            }


            // With 5 items and StartIndex 3, offsets 0 to 4 give indexes 3, 4, 0, 1, 2. The wrap
            // is one subtraction, so StartIndex is expected to lie in 0 to Count-1.
            var index = Offset + StartIndex;
            if (index > items.Count - 1)
            {
                index -= items.Count;
            }

            return index;
        }
    }


    public TItem Current
    {
        get
        {
            CheckDisposed();

            if (Offset == -1)
            {
                throw new ArgumentOutOfRangeException("Index", "Call MoveNext first.");
            }

            return items[Index];
        }
    }

    object? IEnumerator.Current => Current;

    private ReadOnlyCollection<TItem> Items => items.AsReadOnly();

    #endregion

    #region Class Methods

    public void Dispose()
    {
        items = null;
    }

    public bool MoveNext()
    {
        CheckDisposed();

        // The call after the last item returns false. Offset keeps growing on later calls, and
        // Current then throws through Index.
        return ++Offset < items.Count;
    }

    public void Reset()
    {
        CheckDisposed();
        Offset = -1;
    }

    public TItem CurrentOrDefault()
    {
        // Returns default instead of throwing when disposed, before MoveNext, or past the end.
        return items == null || Offset == -1 || Offset >= Items.Count ? default : items[Index];
    }

    public IEnumerator<TItem> GetEnumerator()
    {
        // Returns itself, so a second GetEnumerator call shares the same position rather than
        // starting over.
        return this;
    }

    private void CheckDisposed()
    {
        Check.NotDisposed(items, GetType().Name);
    }

    #endregion
}
