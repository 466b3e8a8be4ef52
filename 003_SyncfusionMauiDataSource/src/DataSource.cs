// The DataSource engine. It filters, sorts and groups a source
// collection into Items and DisplayItems and follows the source's collection changes.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Represents a filtered, sorted and grouped view over a source collection.
    /// </summary>
    public class DataSource
    {
        #region Members
        private object source;
        private Predicate<object> filter;
        private readonly List<object> items = new List<object>();
        private readonly GroupList groups;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSource"/> class.
        /// </summary>
        public DataSource()
        {
            this.groups = new GroupList(this);
            this.DisplayItems = new DisplayItems(this.groups, this.items);
            this.SortDescriptors.CollectionChanged += (sender, e) => this.Refresh();
            this.GroupDescriptors.CollectionChanged += (sender, e) => this.Refresh();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the source collection; an <see cref="INotifyCollectionChanged"/> source is followed.
        /// </summary>
        public object Source
        {
            get { return this.source; }
            set
            {
                if (this.source is INotifyCollectionChanged oldSource)
                    oldSource.CollectionChanged -= this.OnSourceCollectionChanged;
                this.source = value;
                if (this.source is INotifyCollectionChanged newSource)
                    newSource.CollectionChanged += this.OnSourceCollectionChanged;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets the filtered and sorted records.
        /// </summary>
        public IList<object> Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Gets the records and group headers in display order.
        /// </summary>
        public DisplayItems DisplayItems { get; }

        /// <summary>
        /// Gets the sort descriptors; the first one sorts first.
        /// </summary>
        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();

        /// <summary>
        /// Gets the group descriptors; each one adds a group level.
        /// </summary>
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        /// <summary>
        /// Gets or sets the filter; records for which it returns false are left out.
        /// </summary>
        public Predicate<object> Filter
        {
            get { return this.filter; }
            set
            {
                this.filter = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the comparer for groups that have no comparer of their own.
        /// </summary>
        public IComparer<GroupResult> GroupComparer { get; set; }

        /// <summary>
        /// Gets or sets the comparer for groups used when neither descriptor has one.
        /// </summary>
        public object SortComparer { get; set; }

        /// <summary>
        /// Gets or sets whether new groups are expanded.
        /// </summary>
        public bool AutoExpandGroups { get; set; } = true;

        /// <summary>
        /// Gets or sets where records added to the source are placed.
        /// </summary>
        public LiveDataUpdateMode LiveDataUpdateMode { get; set; }

        internal CollectionViewFlags Flags { get; private set; } = CollectionViewFlags.NeedToRefresh;

        internal IEnumerable<Func<object, object>> GroupKeySelectors
        {
            get { return this.GroupDescriptors.Select(d => (Func<object, object>)(item => GetValue(item, d.PropertyName))); }
        }

        private IEnumerable<object> SourceItems
        {
            get { return (this.source as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds Items, the groups and DisplayItems from the source.
        /// </summary>
        public void Refresh()
        {
            this.Flags = CollectionViewFlags.None;
            this.items.Clear();
            this.groups.Clear();
            this.items.AddRange(this.SourceItems.Where(this.FilterRecord).OrderBy(item => item, Comparer<object>.Create(this.CompareItems)));
            if (this.GroupDescriptors.Count > 0)
            {
                foreach (object item in this.items)
                    this.AddToGroups(item);
            }

            this.DisplayItems.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        internal void EnsureInitialized()
        {
            if (this.Flags == CollectionViewFlags.NeedToRefresh)
                this.Refresh();
        }

        internal bool FilterRecord(object item)
        {
            return this.filter == null || this.filter(item);
        }

        /// <summary>
        /// Gets the position in Items for a new record: its sorted place when there are sort descriptors.
        /// </summary>
        internal int AdjustIndexBeforeAdd(object item, int index)
        {
            return this.SortDescriptors.Count > 0 ? this.GetComparerIndex(this.items, item, this.items.Count, false) : index;
        }

        /// <summary>
        /// Binary-searches the first <paramref name="count"/> records of a sorted list for the place of
        /// <paramref name="item"/>, before or after the records that sort equal to it.
        /// </summary>
        internal int GetComparerIndex(List<object> list, object item, int count, bool beforeEqual)
        {
            int low = 0, high = count;
            while (low < high)
            {
                int mid = (low + high) / 2;
                int result = this.CompareItems(list[mid], item);
                if (result < 0 || (result == 0 && !beforeEqual))
                    low = mid + 1;
                else
                    high = mid;
            }

            return low;
        }

        private int CompareItems(object x, object y)
        {
            foreach (SortDescriptor descriptor in this.SortDescriptors)
            {
                int result = Comparer<object>.Default.Compare(GetValue(x, descriptor.PropertyName), GetValue(y, descriptor.PropertyName));
                if (result != 0)
                    return descriptor.Direction == ListSortDirection.Descending ? -result : result;
            }

            return 0;
        }

        private static object GetValue(object item, string propertyName)
        {
            return item?.GetType().GetProperty(propertyName)?.GetValue(item);
        }

        private void AddToGroups(object item)
        {
            int startIndex = -1;
            List<object> changedItems = new List<object>();
            GroupResult group = this.groups.FirstOrDefault(g => this.groups.CheckKey(g, item));
            if (group == null)
                this.groups.CreateGroup(this.groups, 1, this.GroupDescriptors.Count, item, ref startIndex, ref changedItems);
            else
                this.groups.InsertItemInGroup(group, -1, this.GroupDescriptors.Count, item, ref startIndex, ref changedItems);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                    this.AddItem(e.NewItems[i], e.NewStartingIndex < 0 ? -1 : e.NewStartingIndex + i);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object item in e.OldItems)
                    this.RemoveItem(item);
            }
            else
                this.Refresh();
        }

        private void AddItem(object item, int sourceIndex)
        {
            if (!this.FilterRecord(item))
                return;

            // The records before it in the source that pass the filter give its place in Items.
            int index = sourceIndex < 0 ? this.items.Count : this.SourceItems.Take(sourceIndex).Count(this.FilterRecord);
            if (this.GroupDescriptors.Count > 0)
            {
                this.groups.AddItemInGroup(item, index);
                return;
            }

            if (this.LiveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping)
                index = this.AdjustIndexBeforeAdd(item, index);
            this.items.Insert(index, item);
            this.DisplayItems.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        private void RemoveItem(object item)
        {
            int index = this.items.IndexOf(item);
            if (index < 0)
                return;

            if (this.GroupDescriptors.Count > 0)
            {
                this.groups.RemoveItemInGroup(item);
                return;
            }

            this.items.RemoveAt(index);
            this.DisplayItems.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }
        #endregion
    }
}
