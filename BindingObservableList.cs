/*
 * Indexing, Count, IndexOf, CopyTo and enumeration read a private snapshot, _view, while Add,
 * Remove, RemoveAt, Clear and Contains go straight to the ObservableList. The list's
 * CollectionChanged and each item's PropertyChanged pass through Deliver; a collection change
 * makes Refresh rebuild the snapshot before a Reset is raised. A write therefore shows in the view
 * only after the list raises its event and, when that event is posted, after the creating thread
 * runs it. Refresh also moves the PropertyChanged subscriptions from the old items to the new
 * ones, under a lock on _hookedItems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace TeltaTia
{
    /// <summary>
    /// An IBindingList view over an ObservableList: Add, Remove and Contains act on that list, and
    /// its changes and its items' property changes are raised as ListChanged on the thread that
    /// created the view. Sorting sorts the view, not the list.
    /// </summary>
    public class BindingObservableList<T> : IBindingList, IList<T>
    {
        private readonly ObservableList<T> _list;
        private readonly SynchronizationContext _context;
        /// <summary>
        /// Items whose PropertyChanged this view subscribed to. Refresh uses it to unsubscribe
        /// exactly those items, and it is also the lock object and SyncRoot.
        /// </summary>
        private readonly List<T> _hookedItems = new List<T>();
        /// <summary>
        /// Refresh replaces this list as a whole and never changes it in place, so an enumerator
        /// taken earlier keeps walking the old snapshot.
        /// </summary>
        private List<T> _view = new List<T>();
        /// <summary>
        /// Null means unsorted; IsSorted and Refresh both test it.
        /// </summary>
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;

        public event ListChangedEventHandler ListChanged;

        public BindingObservableList(ObservableList<T> list)
        {
            _list = list;
            // Captured once. It is null on a thread with no synchronization context, and Deliver
            // then runs handlers on whatever thread raised the event.
            _context = SynchronizationContext.Current;
            _list.CollectionChanged += List_CollectionChanged;
            // Runs directly on the constructing thread, not through Deliver, so the view exists
            // before any event arrives.
            Refresh();
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Deliver(() =>
            {
                Refresh();
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            });
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Deliver(() =>
            {
                // The cast assumes the sender is a T. An item no longer in the view gives -1 and
                // no event, and with equal items the first match's index is reported.
                int index = _view.IndexOf((T)sender);
                if (index >= 0)
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
            });
        }

        /// <summary>
        /// Runs the action on the creating thread: at once when already there, else posted to it.
        /// </summary>
        private void Deliver(Action action)
        {
            // Post is asynchronous: the raising thread returns before the view is rebuilt, so
            // several changes can queue several Refresh calls, each reading the list as it is when
            // it runs.
            if (_context == null || SynchronizationContext.Current == _context)
                action();
            else
                _context.Post(state => action(), null);
        }

        /// <summary>
        /// Rebuilds the view from the list, in the current sort order.
        /// </summary>
        private void Refresh()
        {
            List<T> items;
            lock (_hookedItems)
            {
                // The copy is taken inside the lock, so the snapshot and the set of hooked items
                // come from the same moment.
                items = new List<T>(_list);
                foreach (T item in _hookedItems)
                    ((INotifyPropertyChanged)item).PropertyChanged -= Item_PropertyChanged;
                _hookedItems.Clear();
                foreach (T item in items)
                {
                    // Items without INotifyPropertyChanged stay in the view but never raise
                    // ItemChanged.
                    INotifyPropertyChanged notifying = item as INotifyPropertyChanged;
                    if (notifying != null)
                    {
                        notifying.PropertyChanged += Item_PropertyChanged;
                        _hookedItems.Add(item);
                    }
                }
            }

            if (_sortProperty != null)
            {
                // A stable sort, so equal keys keep the list's order.
                List<T> originalOrder = new List<T>(items);
                items.Sort((x, y) =>
                {
                    // Comparer.Default orders null before any value and throws ArgumentException
                    // when neither value implements IComparable.
                    int result = Comparer.Default.Compare(_sortProperty.GetValue(x), _sortProperty.GetValue(y));
                    // Ties fall back to list position and are never reversed. Example: keys a=3,
                    // b=1, c=3 in that order sort descending to a, c, b and ascending to b, a, c.
                    if (result == 0)
                        result = originalOrder.IndexOf(x).CompareTo(originalOrder.IndexOf(y));
                    else if (_sortDirection == ListSortDirection.Descending)
                        result = -result;
                    return result;
                });
            }
            _view = items;
        }

        protected virtual void OnListChanged(ListChangedEventArgs e)
        {
            // Copied to a local so that a handler removed on another thread between the test and
            // the call can't leave a null.
            ListChangedEventHandler handler = ListChanged;
            if (handler != null)
                handler(this, e);
        }

        #region IBindingList

        public bool AllowNew { get { return false; } }
        public bool AllowEdit { get { return true; } }
        public bool AllowRemove { get { return true; } }
        public bool SupportsChangeNotification { get { return true; } }
        public bool SupportsSearching { get { return false; } }
        public bool SupportsSorting { get { return true; } }
        public bool IsSorted { get { return _sortProperty != null; } }
        public PropertyDescriptor SortProperty { get { return _sortProperty; } }
        public ListSortDirection SortDirection { get { return _sortDirection; } }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;
            _sortDirection = direction;
            // Rebuilds and raises Reset directly on the calling thread, not through Deliver.
            Refresh();
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public void RemoveSort()
        {
            // A null property turns sorting off, and Refresh then keeps the list's order.
            ApplySort(null, ListSortDirection.Ascending);
        }

        public object AddNew()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Index hints are accepted and ignored.
        /// </summary>
        public void AddIndex(PropertyDescriptor property)
        {
        }

        public void RemoveIndex(PropertyDescriptor property)
        {
        }

        public int Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IList<T> and IList

        public T this[int index]
        {
            get { return _view[index]; }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return _view[index]; }
            set { throw new NotSupportedException(); }
        }

        public int Count { get { return _view.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        /// <summary>
        /// The same object Refresh locks, so code holding SyncRoot blocks the subscription step of
        /// Refresh.
        /// </summary>
        public object SyncRoot { get { return _hookedItems; } }
        public bool IsSynchronized { get { return false; } }

        public void Add(T item)
        {
            _list.Add(item);
        }

        int IList.Add(object value)
        {
            _list.Add((T)value);
            // The returned index is the item's first position in the list, not in the view. The
            // two differ when the view is sorted or has not yet been rebuilt.
            return _list.IndexOf((T)value);
        }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        bool IList.Contains(object value)
        {
            // A value that is not a T, including null, answers false without touching the list.
            return value is T && _list.Contains((T)value);
        }

        public bool Remove(T item)
        {
            return _list.Remove(item);
        }

        void IList.Remove(object value)
        {
            if (value is T)
                _list.Remove((T)value);
        }

        public void RemoveAt(int index)
        {
            // The index is a view position: the item found there is removed from the list, where
            // it may sit at another position when the view is sorted.
            _list.Remove(_view[index]);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public int IndexOf(T item)
        {
            return _view.IndexOf(item);
        }

        int IList.IndexOf(object value)
        {
            // Searches the view, so the result matches the indexer.
            return value is T ? _view.IndexOf((T)value) : -1;
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _view.CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_view).CopyTo(array, index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _view.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _view.GetEnumerator();
        }

        #endregion
    }
}
