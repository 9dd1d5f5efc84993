/*
 * Presents a provider's records as a read-only list that loads fixed pages of 100 on demand and
 * caches them in a dictionary keyed by page number. The count is cached too, with -1 meaning not
 * yet read. ForceAllPages, reached through Clear and SetProvider, drops both, so the next Count or
 * indexer read goes back to the provider. Derived classes can override GetCount and Clear, and can
 * use FetchCount, FetchPage and PopulatePage to fill the cache themselves. Every mutating IList
 * member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Read-only list that takes its items from an <see cref="IRecordsProvider{T}"/> a page at a
    /// time, when an index of that page is first read.
    /// </summary>
    public class DataVirtualizationCollection<T> : IList<T>, IList
    {
        #region private members

        /// <summary>
        /// Fixes how an index splits into page and slot. For example, index 250 is slot 50 of page
        /// 2, and page 2 is fetched as the range starting at 200.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// Not readonly because SetProvider swaps it, and a swap always drops the cached pages and
        /// count with it.
        /// </summary>
        private IRecordsProvider<T> _itemsProvider;
        private readonly Dictionary<int, IList<T>> _pages = new Dictionary<int, IList<T>>();
        // -1 until the count is read from the provider.
        private int _count = -1;

        #endregion

        #region constructor
        public DataVirtualizationCollection(IRecordsProvider<T> itemsProvider)
        {
            _itemsProvider = itemsProvider;
        }
        #endregion

        #region count

        /// <summary>
        /// Read through GetCount the first time it is needed after the pages were dropped.
        /// </summary>
        public int Count
        {
            get
            {
                if (_count == -1)
                {
                    // GetCount is virtual; the base version stores FetchCount's answer through the
                    // protected setter, so later reads return the cached value until ForceAllPages
                    // resets it to -1.
                    GetCount();
                }
                return _count;
            }
            protected set
            {
                _count = value;
            }
        }

        protected virtual void GetCount()
        {
            Count = FetchCount();
        }

        protected int FetchCount()
        {
            return _itemsProvider.Count();
        }

        #endregion

        #region pages

        public T this[int index]
        {
            get
            {
                // Index is not compared with Count here. The page for it is fetched if absent and
                // the slot is taken from whatever list the provider returned for that page.
                int pageIndex = index / PageSize;
                if (!_pages.ContainsKey(pageIndex))
                {
                    // Each page is fetched at most once until ForceAllPages, so later changes in
                    // the provider's data stay unseen until then.
                    PopulatePage(pageIndex, FetchPage(pageIndex));
                }
                return _pages[pageIndex][index % PageSize];
            }
            set { throw new NotSupportedException(); }
        }

        protected IList<T> FetchPage(int pageIndex)
        {
            // Always asks for a full page. At the end of the data the provider may return fewer;
            // for 250 items, page 2 covers 200 to 299 but holds only 50.
            return _itemsProvider.GetRange(pageIndex * PageSize, PageSize);
        }

        protected void PopulatePage(int pageIndex, IList<T> page)
        {
            _pages[pageIndex] = page;
        }

        /// <summary>
        /// Drops every page and the count, so the next read asks the provider again.
        /// </summary>
        protected void ForceAllPages()
        {
            _pages.Clear();
            // The count is dropped along with the pages, so a provider whose length changed is
            // measured again.
            _count = -1;
        }

        public virtual void Clear()
        {
            ForceAllPages();
        }

        public virtual void SetProvider(IRecordsProvider<T> itemsProvider)
        {
            _itemsProvider = itemsProvider;
            ForceAllPages();
        }

        #endregion

        #region IList

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Looks in the pages read so far only; an item of a page not read gives -1.
        /// </summary>
        public int IndexOf(T item)
        {
            // Only pages already fetched are searched and nothing is loaded. Pages are visited in
            // dictionary order, not by page number, so with duplicates the index found need not be
            // the lowest.
            foreach (var page in _pages)
            {
                int offset = page.Value.IndexOf(item);
                if (offset >= 0)
                {
                    // Turns the page and offset back into a list index, e.g. page 3, offset 7
                    // gives 307.
                    return page.Key * PageSize + offset;
                }
            }
            return -1;
        }

        int IList.IndexOf(object value)
        {
            // A value that is not a T, null included, gives -1 rather than throwing.
            return value is T ? IndexOf((T)value) : -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        bool IList.Contains(object value)
        {
            return ((IList)this).IndexOf(value) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            ((ICollection)this).CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            // Reads every index through the indexer, so copying loads every page; an array too
            // short makes SetValue throw partway through.
            for (int i = 0; i < Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Count is read again on each step and every item goes through the indexer, so a full
            // enumeration fetches all pages.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            throw new NotSupportedException();
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
