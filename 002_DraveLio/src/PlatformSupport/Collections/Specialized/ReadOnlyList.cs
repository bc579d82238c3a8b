/*
 * Wraps an existing non-generic IList so it can be read but not changed through this object. The
 * reading members (Count, the indexer getter, Contains, IndexOf, CopyTo, GetEnumerator) forward
 * straight to the wrapped list. Add, Clear, Insert, Remove, RemoveAt and the indexer setter all
 * throw NotSupportedException. Only the reference is kept, so later changes made directly on the
 * wrapped list show through.
 */
using System;
using System.Collections;

namespace PlatformSupport.Collections.Specialized 
{
    /// <summary>
    /// Provides a read-only, fixed size IList implementation as a wrapper around any IList. 
    /// The underlying IList remains mutable and, if modified, the read-only wrapper will also reflect the changes.
    /// </summary>
    sealed class ReadOnlyList : IList
    {
        /// <summary>
        /// The caller's list, stored as given with no null check; a null list makes the first
        /// forwarded call throw NullReferenceException.
        /// </summary>
        private readonly IList _list;

        internal ReadOnlyList(IList list)
        {
            _list = list;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            // True because this wrapper refuses every size change, even though the wrapped list
            // can still grow or shrink through its own reference.
            get { return true; }
        }

        public bool IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        public object this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public object SyncRoot
        {
            // Forwarded together with IsSynchronized, so locking on this SyncRoot takes the same
            // lock as code that works on the wrapped list directly.
            get { return _list.SyncRoot; }
        }

        public int Add(object value)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(object value)
        {
            return _list.Contains(value);
        }

        public void CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int IndexOf(object value)
        {
            return _list.IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
    }
}
