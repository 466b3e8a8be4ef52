using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Represents the display items in the DataSource. 
    /// </summary>
    public class DisplayItems : IList<object>, IDisposable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Members
        private IList<object> sourceList;
        private GroupList groups;
        private int count = 0;
        #endregion

        #region constructor
        /// <summary>
        /// Creates the instance of the <see cref="DisplayItems"/> class 
        /// </summary>
        public DisplayItems(GroupList groupList, IList<object> source)
        {
            this.groups = groupList;
            this.sourceList = source;
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when each time property get changed
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Occurs when an item is added, removed, changed, moved, or the entire list is refreshed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler? CollectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the count of the items in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.Groups.Count > 0)
                {
                    count = 0;
                    this.Groups.GetGroupCumulativeIndex(ref count);
                    return count;
                }
                else
                    return this.SourceList.Count;
            }
        }

        /// <summary>
        /// Indicates whether the collection is read only or not.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the grouped items.
        /// </summary>
        internal GroupList Groups
        {
            get
            {
                return this.groups;
            }
        }

        /// <summary>
        /// Gets the source list.
        /// </summary>
        internal IList<object> SourceList
        {
            get
            {
                return this.sourceList;
            }
        }
        #endregion

        #region Indexers
        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return GetElementAt(index);
            }

            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the index of the item in displayitems.
        /// </summary>
        /// <param name="item">The item to retrieve the index.</param>
        public int IndexOf(object item)
        {
            for (var i = 0; i < this.Count; i++)
            {
                if (GetElementAt(i) == item)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Inserts an item to the list at the specified index.
        /// </summary>
        /// <param name="index">The index at which insertion is needed.</param>
        /// <param name="item">The item needs to insert</param>
        public void Insert(int index, object item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes an item from the list at the specified index.
        /// </summary>
        /// <param name="index">The index at which the item need to be removed</param>
        public void RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds an item to the DisplayItems.
        /// </summary>
        /// <param name="item">The item which needs to be added</param>
        public void Add(object item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes all items from the DisplayItems.
        /// </summary>
        public void Clear()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Determines whether the DisplayItems contains the specific value.
        /// </summary>
        /// <param name="item">The item that need to be tested</param>
        /// <returns>Returns the true if the DisplayItems contains the item; otherwise false</returns>
        public bool Contains(object item)
        {
            return this.IndexOf(item) > -1;
        }

        /// <summary>
        /// Copies the DisplayItems contents to an Array, starting at particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from DisplayItems.  The Array must have zero-based indexing</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins</param>
        public void CopyTo(object[] array, int arrayIndex)
        {
            foreach (object item in this)
                array[arrayIndex++] = item;
        }

        /// <summary>
        /// Removes the first occurrence of a specific item from the DisplayItems.
        /// </summary>
        /// <param name="item">The Item need to be removed</param>
        public bool Remove(object item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<object> GetEnumerator()
        {
            return (((IEnumerable)this).GetEnumerator() as IEnumerator<object>)!;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (this.Groups.DataSource.Flags == CollectionViewFlags.NeedToRefresh)
                this.Groups.DataSource.EnsureInitialized();

            return new DisplayItemsEnumerator(this.Groups, this.SourceList);
        }

        /// <summary>
        /// Perform an application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal object GetElementAt(int index)
        {
            if (this.Groups.Count > 0)
            {
                object? value = null;
                int refIndex = -1;

                for (int i = 0; i < this.Groups.Count; i++)
                {
                    GroupResult groupResult = this.Groups[i];

                    if (groupResult.ItemList.Count > 0)
                        value = groupResult.GetElementAtIndex(index, ref refIndex);

                    if (value != null)
                        return value;
                }

                return value!;
            }
            else
                return this.SourceList[index];
        }

        internal void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
                this.CollectionChanged(this, args);
        }

        internal void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, args);
        }
        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                groups = null!;
                sourceList = null!;
            }
        }
    }

    internal class DisplayItemsEnumerator : System.Collections.Generic.IEnumerator<object>
    {
        #region Members
        IList<object>? sourceList;
        GroupList? groups;
        private int currentindex = -1;
        object? next;
        object? current = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates the instance of the <see cref="DisplayItemsEnumerator"/> class 
        /// </summary>
        public DisplayItemsEnumerator(GroupList groupList, IList<object> source)
        {
            this.groups = groupList;
            this.sourceList = source;

            if (groupList.Count == 0 && sourceList.Count > 0)
                next = this.sourceList[0];
            else if (groupList.Count > 0)
            {
                next = this.Groups[0];
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current element.
        /// </summary>
        public object? Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Gets the grouped items.
        /// </summary>
        internal GroupList? Groups
        {
            get
            {
                return this.groups;
            }
        }

        /// <summary>
        /// Gets the source list.
        /// </summary>
        internal IList<object>? SourceList
        {
            get
            {
                return this.sourceList;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Performs an application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            groups = null;
            sourceList = null;
            next = null;
            current = null;
        }

        /// <summary>
        /// Moves the next item.
        /// </summary>
        public bool MoveNext()
        {
            if (next == null)
            {
                return false;
            }
            else
            {
                this.current = this.next;
                currentindex++;

                if (Groups!.Count > 0)
                {
                    this.next = DataSourceHelper.GetNextItem(Groups, current);
                }
                else
                {
                    if (currentindex < SourceList!.Count - 1)
                        next = this.SourceList!.ElementAt(currentindex + 1);
                    else
                        next = null;
                }

                return true;
            }
        }

        /// <summary>
        /// Resets the enumeration.
        /// </summary>
        public void Reset()
        {
            if (Groups!.Count > 0)
                next = Groups[0];
            else
                next = SourceList![0];

            this.current = null;
            this.currentindex = -1;
        }
        #endregion

    }
}
