/*
 * Adds change notification to a virtualizing collection, so bound views refresh when its items or
 * loading state change. The synchronization context of the constructing thread is captured once.
 * The worker callbacks run FetchCount or FetchPage off that thread and marshal the result back
 * through it: the count with a blocking Send and a page with a non-blocking Post. Clear and
 * SetProvider both end in a Reset event, since any number of items may have changed.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace VALVARIA.Molecular
{
    public class NotifyCollection<T> : DataVirtualizationCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region private members

        private readonly SynchronizationContext _synchronizationContext;
        private bool _isLoading;

        #endregion

        #region constructor
        public NotifyCollection(IRecordsProvider<T> itemsProvider)
            : base(itemsProvider)
        {
            // This is null when the constructing thread has no synchronization context, and the
            // marshaling callbacks then have nothing to send to, so construct this on the UI
            // thread.
            _synchronizationContext = SynchronizationContext.Current;
        }

        protected SynchronizationContext SynchronizationContext
        {
            get
            {
                return _synchronizationContext;
            }
        }
        #endregion


        #region CollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var eventHandler = CollectionChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        private void FireCollectionReset()
        {
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(e);
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }


        private void FirePropertyChanged(string propertyName)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(e);
        }


        #endregion

        #region public methods

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                if (value != _isLoading)
                {
                    _isLoading = value;
                }
                FirePropertyChanged("IsLoading");
            }
        }
        #endregion

        #region Multithreaded callbacks
        /// <summary>
        /// Fetches the count on the calling thread, so Count is already set when this returns.
        /// </summary>
        protected override void GetCount()
        {
            // single threaded implementation
            Count = FetchCount();

        }

        private void LoadCountWork(object args)
        {
            var count = FetchCount();
            // Send blocks this worker until Count has been updated on the captured context.
            SynchronizationContext.Send(LoadCountCompleted, count);
        }

        private void LoadCountCompleted(object args)
        {
            Count = (int)args;
            IsLoading = false;
            FireCollectionReset();
        }

        private void LoadPageWork(object args)
        {
            int pageIndex = (int)args;
            var page = FetchPage(pageIndex);
            // Post returns at once, and the page index travels with the page so the completion
            // knows where to place it.
            SynchronizationContext.Post(LoadPageCompleted, new object[] { pageIndex, page });
        }

        private void LoadPageCompleted(object args)
        {
            int pageIndex = (int)((object[])args)[0];
            IList<T> page = (IList<T>)((object[])args)[1];
            PopulatePage(pageIndex, page);
            IsLoading = false;
        }

        #endregion



        #region methods

        public override void Clear()
        {
            ForceAllPages();
            // Reset tells bound views to discard their items and re-read the whole collection.
            FireCollectionReset();
        }

        public override void SetProvider(IRecordsProvider<T> itemsProvider)
        {
            base.SetProvider(itemsProvider);
            FireCollectionReset();
        }

        #endregion
    }
}
