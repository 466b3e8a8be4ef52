/*
 * Keeps the group tree of a DataSource current as single records are added or removed, and
 * re-sorts the tree. A group lists in ItemList every record beneath it, so each change walks down
 * from the top level through the groups whose key matches, adding or removing the record at every
 * level and in the data source's Items. While walking, it collects the display rows that appear or
 * disappear and the position of the first such row, then raises one Add or Remove
 * CollectionChanged event through DisplayItems. Group levels start at 1, so GroupDescriptors[Level
 * - 1] describes a group.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Represents the collection of grouped items.
    /// </summary>
    [ComVisible(false)]
    public class GroupList : List<GroupResult>
    {
        /// <summary>
        /// Supplies the descriptors, comparers, filter, key selectors and Items list that the
        /// operations here read or update.
        /// </summary>
        private DataSource dataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupList"/> class.
        /// </summary>
        /// <param name="dataSource">Specifies the dataSource value.</param>
        public GroupList(DataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        internal DataSource DataSource
        {
            get { return this.dataSource; }
        }

        internal DisplayItems DisplayItems
        {
            get { return this.dataSource.DisplayItems; }
        }

        /// <summary>
        /// Adds an item to the grouped collection.
        /// </summary>
        public void AddItemInGroup(object item, int index)
        {
            List<object> changedItems = new List<object>();
            // -1 means not yet known; InsertItem fills it from the display position of the first
            // changed row.
            int addedItemIndex = -1;
            this.InsertItem(this, index, item, ref addedItemIndex, ref changedItems);
            // One event carries all changed rows, starting at addedItemIndex.
            NotifyCollectionChangedEventArgs eventArg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changedItems, addedItemIndex);
            this.DisplayItems.RaiseCollectionChanged(eventArg);

        }

        /// <summary>
        /// Removes an item from the grouped collection.
        /// </summary>
        public void RemoveItemInGroup(object item)
        {
            List<object> changedItems = new List<object>();
            int removedItemIndex = -1;
            // 0 tells the recursive overload to take the level of the first group it matches as
            // the level at which changed rows are gathered.
            int topLevel = 0;
            this.RemoveItemInGroup(this, item, ref removedItemIndex, ref changedItems, topLevel);

            NotifyCollectionChangedEventArgs eventArg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, changedItems, removedItemIndex);
            this.DisplayItems.RaiseCollectionChanged(eventArg);
        }

        #region Private Methods for Sorting data

        /// <summary>
        /// Collects the display rows that appear or disappear when item is added to or removed from
        /// parentGroup. If the group holds only this item, the whole group changes: its header and,
        /// when expanded, its subgroups' rows or the item itself. Otherwise only the path to item
        /// changes. Example: group G holding only item, with one expanded subgroup S, gives [G, S,
        /// item].
        /// </summary>
        List<object> GetChangedItems(GroupResult parentGroup, List<object> changedItems, object item)
        {
            if (parentGroup.ItemList.Count == 1)
            {
                changedItems.Add(parentGroup);
                // A collapsed group hides its contents, so only its header changes.
                if (!parentGroup.IsExpand)
                    return changedItems;
                if (parentGroup.SubGroups != null)
                {
                    foreach (GroupResult group in parentGroup.SubGroups)
                    {
                        GetChangedItems(group, changedItems, item);
                    }
                }
                else
                    changedItems.Add(item);
            }
            else
            {
                if (parentGroup.IsExpand)
                {
                    for (int i = 0; i < parentGroup.ItemList.Count; i++)
                    {
                        // At the bottom level the item itself is the only changed row; Contains
                        // keeps it from being added twice.
                        if (parentGroup.SubGroups == null && !changedItems.Contains(item!))
                        {
                            changedItems.Add(item!);
                            return changedItems;
                        }

                        GroupResult group = parentGroup.SubGroupsList[i];
                        // Only the subgroup containing item changes, so the search stops after
                        // descending into it.
                        if (CheckItemIngroup(group, item))
                        {
                            parentGroup = group;
                            GetChangedItems(parentGroup, changedItems, item);
                            break;
                        }
                    }
                }
            }
            return changedItems;
        }

        /// <summary>
        /// Membership uses List.Contains, which compares with Equals.
        /// </summary>
        bool CheckItemIngroup(GroupResult group, object item)
        {
            return group.ItemList.Contains(item);
        }

        #endregion

        #region Group and sorting methods
        /// <summary>
        /// Picks the comparer that orders groups of one level, in this order: the level's
        /// GroupDescriptor comparer, the data source's GroupComparer, the sort descriptor's
        /// comparer, the data source's SortComparer, then a new GroupResultComparer. Comparers that
        /// implement ISortDirection get the sort descriptor's direction. The two sort comparers are
        /// converted with as, so the result is null when they are not IComparer&lt;GroupResult&gt;.
        /// </summary>
        private IComparer<GroupResult>? GetGroupComparer(GroupResult group, SortDescriptor sortDescriptor)
        {
            IComparer<GroupResult>? groupComparer = this.dataSource.GroupDescriptors[group.Level - 1].Comparer;

            // Without a sort descriptor, the level's own comparer is used as it is, with no
            // direction set.
            if (sortDescriptor == null && groupComparer != null)
                return groupComparer;

            if (groupComparer != null)
            {
                if (groupComparer is ISortDirection)
                    (groupComparer as ISortDirection)!.SortDirection = sortDescriptor!.Direction;
            }
            else if (this.dataSource.GroupComparer != null)
            {
                groupComparer = this.dataSource.GroupComparer;
                if (groupComparer is ISortDirection)
                    (groupComparer as ISortDirection)!.SortDirection = sortDescriptor!.Direction;
            }
            else
            {
                if (sortDescriptor != null && sortDescriptor.Comparer != null)
                {
                    groupComparer = sortDescriptor.Comparer as IComparer<GroupResult>;
                    if (groupComparer is ISortDirection)
                        (groupComparer as ISortDirection)!.SortDirection = sortDescriptor.Direction;
                }
                else if (this.dataSource.SortComparer != null)
                {
                    groupComparer = this.dataSource.SortComparer as IComparer<GroupResult>;
                    if (groupComparer is ISortDirection)
                        (groupComparer as ISortDirection)!.SortDirection = sortDescriptor!.Direction;
                }
                else
                    groupComparer = new GroupResultComparer() { SortDirection = (sortDescriptor != null) ? sortDescriptor.Direction : ListSortDirection.Ascending };
            }
            return groupComparer;
        }

        /// <summary>
        /// Adds item to each group in groupResultList whose key matches it, descending to the
        /// bottom level. If none matches, a new chain of groups from this level down to the last is
        /// created. Items rejected by FilterRecord change nothing and return false.
        /// </summary>
        bool InsertItem(List<GroupResult> groupResultList, int index, object item, ref int startIndex, ref List<object> changedItems)
        {
            bool isGroupFound = false;
            int maxLevel = this.dataSource.GroupDescriptors.Count;
            bool canAddRecord = this.dataSource.FilterRecord(item);
            for (int i = 0; i < groupResultList.Count; i++)
            {
                GroupResult group = groupResultList[i];
                if (!this.CheckKey(group, item))
                    continue;

                if (canAddRecord)
                    isGroupFound = InsertItemInGroup(group, index, maxLevel, item, ref startIndex, ref changedItems);
            }

            if (!isGroupFound && canAddRecord)
            {
                // The new group takes the level of its siblings, or 1 when the list is empty.
                GroupResult? groupResult = CreateGroup(groupResultList, (groupResultList.Count > 0) ? groupResultList.FirstOrDefault()!.Level : 1, maxLevel, item, ref startIndex, ref changedItems);

                // The new group's ItemList holds only item, so this adds item to the data source's
                // Items unless it is already there, at index (adjusted first under
                // AllowDataShaping); an index outside Items appends.
                for (int i = 0; i < groupResult.ItemList.Count; i++)
                {
                    object value = groupResult.ItemList[i];
                    if (this.dataSource.LiveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping)
                        index = this.dataSource.AdjustIndexBeforeAdd(item, index);
                    if (!this.dataSource.Items.Contains(value))
                    {
                        if (index > -1 && index < this.dataSource.Items.Count)
                            this.dataSource.Items.Insert(index, value);
                        else
                            this.dataSource.Items.Add(value);
                    }
                }

                isGroupFound = true;
            }
            // The start index is read after the tree is updated so that DisplayItems can find the
            // first changed row, and it is set only once across recursive calls.
            if (changedItems.Count > 0 && startIndex == -1)
                startIndex = this.DisplayItems.IndexOf(changedItems[0]);
            return isGroupFound;
        }

        /// <summary>
        /// Used under AllowDataShaping, when sort descriptors exist, to find where item goes among
        /// a bottom group's records.
        /// </summary>
        internal int AdjustIndexBeforeAdd(GroupResult groupResult, object item)
        {
            return this.DataSource.GetComparerIndex(groupResult.ItemList, item, groupResult.ItemList.Count, false);
        }

        /// <summary>
        /// Builds a new group holding only item at the given level, places it among groups, and
        /// recurses to build one child per deeper level until maxLevel. The group starts expanded
        /// or collapsed per AutoExpandGroups, and its Key comes from the key selector at the
        /// level's descriptor index.
        /// </summary>
        internal GroupResult CreateGroup(List<GroupResult> groups, int level, int maxLevel, object item, ref int startIndex, ref List<object> changedItems)
        {
            GroupResult groupResult = new GroupResult();
            groupResult.ItemList = new List<object>();
            groupResult.ItemList.Add(item);
            groupResult.Level = level;
            groupResult.IsExpand = this.dataSource.AutoExpandGroups;
            groupResult.DisplayItems = this.dataSource.DisplayItems;
            groupResult.Count = groupResult.ItemList.Count;

            // Changed rows are gathered only for the bottom-level group of the new chain.
            if (maxLevel == groupResult.Level)
                changedItems = GetChangedItems(groupResult, changedItems, item);
            var groupDescriptor = this.dataSource.GroupDescriptors[groupResult.Level - 1];
            var sortDescriptor = this.dataSource.SortDescriptors.FirstOrDefault(s => s.PropertyName == groupDescriptor.PropertyName);
            groupResult.Key = this.dataSource.GroupKeySelectors.ElementAt(this.dataSource.GroupDescriptors.IndexOf(groupDescriptor)).Invoke(item)!;
            var array = groups.ToArray();
            if (groupDescriptor.Comparer != null || sortDescriptor != null)
            {
                // With a comparer or a sort descriptor on the group's property, the group goes in
                // sorted position: a negative BinarySearch result is the complement of the
                // insertion point, so -3 means index 2. BinarySearch expects the groups already
                // sorted by the same comparer.
                int index = Array.BinarySearch(array, groupResult, GetGroupComparer(groupResult, sortDescriptor!));
                if (index < 0)
                {
                    index = ~index;
                }
                groups.Insert(index, groupResult);
            }
            else
            {
                groups.Add(groupResult);
            }

            if (groupResult.Level != maxLevel)
            {
                groupResult.SubGroupsList = new List<GroupResult>();
                CreateGroup(groupResult.SubGroupsList, level + 1, maxLevel, item, ref startIndex, ref changedItems);
            }
            // Items is a fresh copy of ItemList, while SubGroups refers to the same list as
            // SubGroupsList.
            groupResult.Items = groupResult.ItemList.ToList();
            groupResult.SubGroups = groupResult.SubGroupsList;
            return groupResult;
        }

        /// <summary>
        /// Adds item to an existing group whose key matched. A bottom group takes item at index,
        /// recomputed from the group's order under AllowDataShaping when sort descriptors exist, or
        /// at the end when index is out of range. A higher group adds item to its own ItemList and
        /// passes it to InsertItem for its subgroups. Count and Items change only when the item was
        /// placed.
        /// </summary>
        internal bool InsertItemInGroup(GroupResult group, int index, int level, object item, ref int startIndex, ref List<object> changedItems)
        {
            bool isGroupFound = false;
            if (group.IsBottomLevel)
            {

                isGroupFound = true;
                if (dataSource.SortDescriptors.Count > 0)
                {
                    if (this.DataSource.LiveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping)
                        index = AdjustIndexBeforeAdd(group, item);
                    if (index > -1 && index < group.ItemList.Count)
                    {
                        group.ItemList.Insert(index, item);
                    }
                    else
                    { group.ItemList.Add(item); }
                }
                else
                    group.ItemList.Add(item);
                // The data source's Items gets the item too, at an index adjusted under
                // AllowDataShaping; an item already there is not added again.
                if (this.DataSource.LiveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping)
                    index = this.dataSource.AdjustIndexBeforeAdd(item, index);
                if (!dataSource.Items.Contains(item))
                {
                    if (index > -1 && index < dataSource.Items.Count)
                        dataSource.Items.Insert(index, item);
                    else
                        dataSource.Items.Add(item);
                }

                // Only rows that DisplayItems actually shows are reported, so an item under a
                // collapsed group is left out; IndexOf scans the display rows from the start.
                if (!changedItems.Contains(item) && this.DisplayItems.IndexOf(item) > -1)
                    changedItems.Add(item);
            }
            else
            {
                // Higher groups list every record below them, which lets GetGroup and removal
                // follow ItemList down the tree.
                group.ItemList.Add(item);
                isGroupFound = this.InsertItem(group.SubGroupsList!, index, item, ref startIndex, ref changedItems);
            }
            if (isGroupFound)
            {
                group.Count += 1;
                group.Items = group.ItemList.ToList();
                group.SubGroups = group.SubGroupsList;
            }
            return isGroupFound;
        }

        /// <summary>
        /// Tells whether item belongs in group by computing its key with the selector for the
        /// group's level; a null item never matches. Besides the check on Nullable keys, keys that
        /// are neither IComparable match by object.Equals, so two null keys match, and non-null
        /// IComparable keys match when the group key's CompareTo returns 0.
        /// </summary>
        internal bool CheckKey(GroupResult group, object item)
        {
            if (item == null)
            {
                return false;
            }
            GroupDescriptor gDescriptor = dataSource.GroupDescriptors[group.Level - 1];
            object? keyValue = dataSource.GroupKeySelectors.ElementAt(dataSource.GroupDescriptors.IndexOf(gDescriptor)).Invoke(item);

            if ((keyValue != null || group.Key != null) && ((keyValue is Nullable) && (group.Key is Nullable)) || (!(keyValue is System.IComparable) && !(group.Key is System.IComparable) && Equals(keyValue, group.Key)))
            {
                return true;
            }
            if (keyValue != null && group.Key != null && !(keyValue is Nullable) && !(group.Key is Nullable) && keyValue is System.IComparable && group.Key is System.IComparable)
            {
                int result = ((System.IComparable)group.Key).CompareTo(keyValue);
                return result == 0;
            }

            return false;
        }

        /// <summary>
        /// Follows the groups whose ItemList contains item down to the bottom level and returns
        /// that group, or null when no group in the list contains it.
        /// </summary>
        internal GroupResult? GetGroup(IList<GroupResult> groupList, object item)
        {
            for (int i = 0; i < groupList.Count; i++)
            {
                GroupResult groupResult = groupList[i];

                if (groupResult.ItemList.Contains(item))
                {
                    if (groupResult.IsBottomLevel)
                        return groupResult;
                    return GetGroup(groupResult.SubGroupsList!, item);
                }
            }

            return null;
        }

        /// <summary>
        /// Removes item from the first group in the list that contains it, from the groups below
        /// it, and from the data source's Items. A group holding only this item is removed whole
        /// along with its subtree; otherwise its count drops and removal continues one level down.
        /// </summary>
        void RemoveItemInGroup(List<GroupResult> groupResultList, object item, ref int startIndex, ref List<object> changedItems, int topLevel)
        {
            GroupResult? resultGroup = null;
            for (int i = 0; i < groupResultList.Count; i++)
            {
                GroupResult group = groupResultList[i];

                if (this.CheckItemIngroup(group, item))
                {
                    resultGroup = group;
                    break;
                }
            }

            if (resultGroup == null)
                return;

            // The first matched group fixes topLevel. Deeper calls pass their parent's level,
            // which never equals their own, so changed rows are collected once, before anything is
            // removed, while membership still holds.
            if (topLevel == 0)
                topLevel = resultGroup.Level;
            if (topLevel == resultGroup.Level)
                changedItems = GetChangedItems(resultGroup, changedItems, item);

            if (resultGroup.ItemList.Count == 1)
            {
                // The start index is read before removal, while the row is still shown: the
                // group's header when the whole group goes, otherwise the record's own row.
                if (startIndex == -1)
                    startIndex = this.DisplayItems.IndexOf(resultGroup);
                groupResultList.Remove(resultGroup);

                if (dataSource.Items.Contains(item))
                    dataSource.Items.Remove(item);
            }
            else
            {
                if (resultGroup.IsBottomLevel)
                {
                    if (startIndex == -1)
                        startIndex = this.DisplayItems.IndexOf(item);
                    resultGroup.ItemList.Remove(item);
                }

                resultGroup.Count -= 1;
                // In a higher group the record is still in ItemList at this point, so it is
                // removed here before descending.
                if (resultGroup.ItemList.Count != 0 && resultGroup.ItemList.Contains(item))
                    resultGroup.ItemList.Remove(item);
                if (dataSource.Items.Contains(item))
                    dataSource.Items.Remove(item);
                if (!resultGroup.IsBottomLevel)
                    this.RemoveItemInGroup(resultGroup.SubGroupsList, item, ref startIndex, ref changedItems, resultGroup.Level);
                resultGroup.Items = resultGroup.ItemList.ToList();
                resultGroup.SubGroups = resultGroup.SubGroupsList;
            }
        }

        /// <summary>
        /// Sorts the top level, then each deeper level through SortForAllGroups. A level is sorted
        /// only when its sort key has a non-null PropertyName or its group descriptor has a
        /// comparer.
        /// </summary>
        internal void RefreshSortingOrderForGroups()
        {
            SortDescriptor sortKey = GetSortKey(0);
            IComparer<GroupResult> groupComparer = this.dataSource.GroupDescriptors.First().Comparer;
            if (sortKey.PropertyName != null || groupComparer != null)
            {
                RefreshSortingOrderForGroups(this, sortKey, groupComparer);
            }
            SortForAllGroups(this);
        }

        /// <summary>
        /// level is a zero-based index into GroupDescriptors, one less than GroupResult.Level.
        /// Returns the sort descriptor on the same property, or a new SortDescriptor when none
        /// matches or no group descriptors exist.
        /// </summary>
        internal SortDescriptor GetSortKey(int level)
        {
            if (dataSource.GroupDescriptors.Count > 0)
            {
                GroupDescriptor groupDescriptor = dataSource.GroupDescriptors[level];
                for (int i = 0; i < dataSource.SortDescriptors.Count; i++)
                {
                    if (dataSource.SortDescriptors[i].PropertyName == groupDescriptor.PropertyName)
                    {
                        return dataSource.SortDescriptors[i];
                    }
                }
            }
            return new SortDescriptor();
        }

        internal void SortForAllGroups(List<GroupResult> groups)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                GroupResult result = groups[i];
                if (!result.IsBottomLevel)
                {
                    // The guard makes sure a descriptor exists for the subgroup level.
                    if (dataSource.GroupDescriptors.Count > result.Level)
                    {
                        // Passing the 1-based result.Level selects the descriptor one level below
                        // result, which is the one for its subgroups; a level 1 group sorts its
                        // subgroups by GroupDescriptors[1].
                        SortDescriptor sortKey = GetSortKey(result.Level);
                        IComparer<GroupResult> groupComparer = dataSource.GroupDescriptors[result.Level].Comparer;
                        if (sortKey.PropertyName != null || groupComparer != null)
                        {
                            RefreshSortingOrderForGroups(result.SubGroupsList!, sortKey, groupComparer);
                        }
                        SortForAllGroups(result.SubGroupsList!);
                    }
                }
            }
        }

        /// <summary>
        /// An empty list is left alone. An explicit comparer is used directly; otherwise
        /// GetGroupComparer picks one from the first group's level and the sort key.
        /// </summary>
        internal void RefreshSortingOrderForGroups(List<GroupResult> group, SortDescriptor sortKey, IComparer<GroupResult>? groupComparer)
        {
            if (group.Count <= 0) return;

            if (groupComparer != null)
                group.Sort(groupComparer);
            else
            {
                IComparer<GroupResult>? comparer = GetGroupComparer(group.FirstOrDefault()!, sortKey);
                group.Sort(comparer!);
            }
        }
        #endregion
    }
}
