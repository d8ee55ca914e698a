/*
 * A Collection<T> that raises CollectionChanged from its protected hooks, so each insert, removal,
 * replacement or clear made through the collection carries the item and its index. Sort and the
 * Find methods work on the inner List<T> directly, so Sort raises its own Reset. AddRange raises
 * one Add event per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TeltaTia
{
    /// <summary>
    /// A list that raises CollectionChanged when items are added, removed or replaced, or when it
    /// is cleared or sorted (Reset).
    /// </summary>
    public class ObservableList<T> : Collection<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private List<T> List
        {
            // The cast holds because the default Collection<T> constructor wraps a new List<T>,
            // and no other constructor is declared.
            get { return (List<T>)this.Items; }
        }

        public T Find(Predicate<T> match)
        {
            return this.List.Find(match);
        }

        public List<T> FindAll(Predicate<T> match)
        {
            return this.List.FindAll(match);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
                this.Add(item);
        }

        public void Sort(Comparison<T> comparison)
        {
            // Sorting the inner list bypasses the hooks, so listeners learn of the new order only
            // through this Reset.
            this.List.Sort(comparison);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            // Read before removal so the event can carry the removed item.
            T item = this[index];
            base.RemoveItem(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            // Replace carries both the new and the old item at the same index.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Reset carries no items, so listeners must reread the whole list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
