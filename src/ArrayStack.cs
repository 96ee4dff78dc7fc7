/*
 * A last-in, first-out collection backed by a growable array whose top item sits at mItems[mSize -
 * 1]. Push doubles the array when it is full, Pop clears the slot it vacates, and Push, Pop, Clear
 * and a shrinking TrimExcess bump mVersion so the nested Enumerator can detect changes made while
 * it walks. Enumeration, both copy methods and ToArray return items top first, the order in which
 * Pop would yield them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

internal sealed class ArrayStack<T> : IEnumerable<T>, ICollection, IEnumerable
{
    /// <summary>
    /// Backing store: slots 0 to mSize - 1 hold items from bottom to top, and slots above mSize are
    /// kept at default so the array holds no stale references.
    /// </summary>
    private T[] mItems;
    private int mSize;
    /// <summary>
    /// Captured by each Enumerator; any difference on MoveNext or Reset makes the enumerator throw.
    /// Peek and Contains leave it unchanged.
    /// </summary>
    private int mVersion;
    [NonSerialized]
    private object mSyncRoot;
    /// <summary>
    /// Shared zero-length array for the default constructor, so an empty stack allocates nothing
    /// until its first Push grows it to 4.
    /// </summary>
    private static T[] mEmptyArray = new T[0];

    public ArrayStack()
    {
        mItems = mEmptyArray;
        mSize = 0;
        mVersion = 0;
    }

    public ArrayStack(int inCapacity)
    {
        if (inCapacity < 0)
        {
            throw new ArgumentOutOfRangeException("inCapacity", "Capacity must not be negative.");
        }
        mItems = new T[inCapacity];
        mSize = 0;
        mVersion = 0;
    }

    public ArrayStack(IEnumerable<T> inCollection)
    {
        if (inCollection == null)
        {
            throw new ArgumentNullException("inCollection");
        }
        // Fast path: the collection fills the array in its CopyTo order, so its last element
        // becomes the top, as if each element had been pushed in turn.
        ICollection<T> collection = inCollection as ICollection<T>;
        if (collection != null)
        {
            int count = collection.Count;
            mItems = new T[count];
            collection.CopyTo(mItems, 0);
            mSize = count;
            return;
        }
        mSize = 0;
        // Other sequences start at capacity 4 and grow through Push.
        mItems = new T[4];
        using (IEnumerator<T> enumerator = inCollection.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Push(enumerator.Current);
            }
        }
    }

    public int Count
    {
        get
        {
            return mSize;
        }
    }

    bool ICollection.IsSynchronized
    {
        get
        {
            return false;
        }
    }

    object ICollection.SyncRoot
    {
        get
        {
            if (mSyncRoot == null)
            {
                // Only the first thread's object is stored; a racing thread's new object is
                // dropped, and every caller then reads the same stored instance.
                Interlocked.CompareExchange(ref mSyncRoot, new object(), null);
            }
            return mSyncRoot;
        }
    }

    public void Clear()
    {
        // Clears only the used slots, since those above mSize are already default.
        Array.Clear(mItems, 0, mSize);
        mSize = 0;
        mVersion++;
    }

    public bool Contains(T inItem)
    {
        // Scans from top to bottom; a null argument matches only null items, and a non-null one is
        // compared through the default equality comparer.
        int index = mSize;
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        while (index-- > 0)
        {
            if ((object)inItem == null)
            {
                if ((object)mItems[index] == null)
                {
                    return true;
                }
            }
            else if ((object)mItems[index] != null && comparer.Equals(mItems[index], inItem))
            {
                return true;
            }
        }
        return false;
    }

    public void CopyItemsTo(T[] inArray, int inIndex)
    {
        if (inArray == null)
        {
            throw new ArgumentNullException("inArray");
        }
        if (inIndex < 0 || inIndex > inArray.Length)
        {
            throw new ArgumentOutOfRangeException("inIndex", "Index is outside the target array.");
        }
        // Example: array length 5, index 3 and 3 items leaves room for only 2, so this throws.
        if (inArray.Length - inIndex < mSize)
        {
            throw new ArgumentException("Target array is too small.");
        }
        Array.Copy(mItems, 0, inArray, inIndex, mSize);
        // Copying bottom-up and then reversing gives top-first order: after pushing 1, 2, 3 the
        // target receives 3, 2, 1.
        Array.Reverse(inArray, inIndex, mSize);
    }

    void ICollection.CopyTo(Array inArray, int inIndex)
    {
        if (inArray == null)
        {
            throw new ArgumentNullException("inArray");
        }
        if (inArray.Rank != 1)
        {
            throw new ArgumentException("Multidimensional arrays are not supported.");
        }
        if (inArray.GetLowerBound(0) != 0)
        {
            throw new ArgumentException("Target array must have a lower bound of zero.");
        }
        if (inIndex < 0 || inIndex > inArray.Length)
        {
            throw new ArgumentOutOfRangeException("inIndex", "Index is outside the target array.");
        }
        if (inArray.Length - inIndex < mSize)
        {
            throw new ArgumentException("Target array is too small.");
        }
        try
        {
            Array.Copy(mItems, 0, inArray, inIndex, mSize);
            Array.Reverse(inArray, inIndex, mSize);
        }
        catch (ArrayTypeMismatchException)
        {
            // Raised when the target's element type cannot hold T, and reported as an
            // ArgumentException.
            throw new ArgumentException("Target array has an invalid type.");
        }
    }

    /// <summary>
    /// Returns the struct enumerator itself; the interface versions below return it boxed.
    /// </summary>
    public Enumerator GetStackEnumerator()
    {
        return new Enumerator(this);
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new Enumerator(this);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return new Enumerator(this);
    }

    public void TrimExcess()
    {
        // Example: capacity 10 gives threshold 9, so 8 items shrink the array to exactly 8 slots,
        // while 9 items leave it alone.
        int threshold = (int)(mItems.Length * 0.9);
        if (mSize < threshold)
        {
            T[] newItems = new T[mSize];
            Array.Copy(mItems, 0, newItems, 0, mSize);
            mItems = newItems;
            mVersion++;
        }
    }

    public T Peek()
    {
        if (mSize == 0)
        {
            throw new InvalidOperationException("The stack is empty.");
        }
        return mItems[mSize - 1];
    }

    public T Pop()
    {
        if (mSize == 0)
        {
            throw new InvalidOperationException("The stack is empty.");
        }
        // The version changes before the item is read, so any live enumerator fails on its next
        // step.
        mVersion++;
        T item = mItems[--mSize];
        // Resets the vacated slot so the popped item is no longer referenced by the stack.
        mItems[mSize] = default(T);
        return item;
    }

    public void Push(T inItem)
    {
        if (mSize == mItems.Length)
        {
            // Capacity grows 0 to 4, then doubles: 4, 8, 16 and so on.
            T[] newItems = new T[mItems.Length == 0 ? 4 : 2 * mItems.Length];
            Array.Copy(mItems, 0, newItems, 0, mSize);
            mItems = newItems;
        }
        mItems[mSize++] = inItem;
        mVersion++;
    }

    public T[] ToArray()
    {
        T[] result = new T[mSize];
        for (int i = 0; i < mSize; i++)
        {
            // Fills the result top first: the item at mSize - 1 lands at index 0.
            result[i] = mItems[mSize - i - 1];
        }
        return result;
    }

    public struct Enumerator : IEnumerator<T>, IEnumerator, IDisposable
    {
        private ArrayStack<T> mStack;
        /// <summary>
        /// -2 means not started, -1 means finished or disposed, and any other value is the array
        /// index of Current.
        /// </summary>
        private int mIndex;
        private int mVersion;
        private T mCurrent;

        internal Enumerator(ArrayStack<T> inStack)
        {
            mStack = inStack;
            mVersion = mStack.mVersion;
            mIndex = -2;
            mCurrent = default(T);
        }

        public void Dispose()
        {
            mIndex = -1;
        }

        public bool MoveNext()
        {
            if (mVersion != mStack.mVersion)
            {
                throw new InvalidOperationException("The stack was modified during enumeration.");
            }
            bool result;
            if (mIndex == -2)
            {
                // The first call starts at the top; on an empty stack mIndex becomes -1, so later
                // calls return false.
                mIndex = mStack.mSize - 1;
                result = mIndex >= 0;
                if (result)
                {
                    mCurrent = mStack.mItems[mIndex];
                }
                return result;
            }
            // Once finished, the enumerator stays finished until Reset.
            if (mIndex == -1)
            {
                return false;
            }
            // Stepping below index 0 leaves mIndex at -1, which marks the end and clears mCurrent.
            result = --mIndex >= 0;
            if (result)
            {
                mCurrent = mStack.mItems[mIndex];
            }
            else
            {
                mCurrent = default(T);
            }
            return result;
        }

        public T Current
        {
            get
            {
                // Current is only valid between a successful MoveNext and the end of the walk.
                if (mIndex == -2)
                {
                    throw new InvalidOperationException("Enumeration has not started.");
                }
                if (mIndex == -1)
                {
                    throw new InvalidOperationException("Enumeration has already finished.");
                }
                return mCurrent;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                if (mIndex == -2)
                {
                    throw new InvalidOperationException("Enumeration has not started.");
                }
                if (mIndex == -1)
                {
                    throw new InvalidOperationException("Enumeration has already finished.");
                }
                return mCurrent;
            }
        }

        void IEnumerator.Reset()
        {
            if (mVersion != mStack.mVersion)
            {
                throw new InvalidOperationException("The stack was modified during enumeration.");
            }
            // Returns to the not-started state; the next MoveNext begins again at the current top.
            mIndex = -2;
            mCurrent = default(T);
        }
    }
}
