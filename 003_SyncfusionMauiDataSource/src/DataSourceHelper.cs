/*
 * Extension methods that walk a tree of GroupResult objects in the order the grouped view shows
 * them. Each non-empty group takes one row for its header, and when expanded it also takes one row
 * per record at the bottom level, or the rows of its subgroups. GetElementAtIndex and
 * GetGroupCumulativeIndex count rows through a shared ref counter, which DisplayItems uses for its
 * indexer and Count. GetNextItem finds the row after a given group or record, and the first and
 * last item helpers find the boundary rows of a group subtree.
 */
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Represents the Helper class of DataSource.
    /// </summary>
    public static class DataSourceHelper
    {
        /// <summary>
        /// Gets the group last Item.
        /// </summary>
        public static object GetGroupLastItem(this GroupResult? group)
        {
            // A group without subgroups is at the bottom level, so its last record is the answer,
            // and Last throws if ItemList is empty; otherwise the search continues through the
            // subgroup list.
            if (group!.SubGroupsList == null)
                return group.ItemList.Last();
            else
                return group.SubGroupsList.GetGroupLastItem();

        }

        /// <summary>
        /// Gets the group last Item.
        /// </summary>
        public static object GetGroupLastItem(this List<GroupResult> groupList)
        {
            object? lastItem = null;
            // Every group is visited and lastItem is overwritten each time, so the result comes
            // from the final group in the list; an empty list yields null.
            for (int i = 0; i < groupList.Count; i++)
            {
                GroupResult groupResult = groupList[i];

                if (groupResult.SubGroupsList == null)
                {
                    // A collapsed bottom group shows only its header row, so the group itself is
                    // the last visible row.
                    lastItem = groupResult.IsExpand ? groupResult.ItemList.Last() : groupResult;
                }
                else
                {
                    // For a group with subgroups the search recurses without checking this group's
                    // IsExpand.
                    lastItem = groupResult.SubGroupsList.GetGroupLastItem();
                }
            }

            return lastItem!;
        }

        /// <summary>
        /// Walks one group in display order, adding one to refIndex per row, and returns the row
        /// whose position equals index. It returns null when index lies beyond this group, leaving
        /// refIndex past it so the caller can continue with the next group; the caller starts
        /// refIndex at -1. Example: expanded bottom group G with records a, b and refIndex -1 gives
        /// G row 0, a row 1, b row 2, so index 2 returns b.
        /// </summary>
        internal static object? GetElementAtIndex(this GroupResult group, int index, ref int refIndex)
        {
            object? value = null;
            if (group.ItemList.Count > 0)
            {
                // Counts this group's header row.
                refIndex += 1;

                if (group.ItemList.Count == 0) refIndex -= 1;

                if (group.IsBottomLevel)
                {
                    if (refIndex == index)
                        return group;
                    // Records of a collapsed group take no rows.
                    if (group.IsExpand)
                        for (int i = 0; i < group.ItemList.Count; i++)
                        {
                            refIndex += 1;
                            if (refIndex == index)
                                return group.ItemList[i];
                        }
                }
                else
                {
                    if (refIndex == index)
                        return group;

                    if (group.IsExpand)
                        for (int i = 0; i < group.SubGroupsList!.Count; i++)
                        {
                            // Subgroups share the same refIndex, so numbering continues through
                            // them in order.
                            value = GetElementAtIndex(group.SubGroupsList[i], index, ref refIndex);
                            if (value != null)
                                return value;
                        }
                }

            }
            return value;
        }


        /// <summary>
        /// With no subgroups this adds the record count to index without a header row; otherwise it
        /// adds one for the group's own row, then the rows of its subgroups through the list
        /// overload.
        /// </summary>
        internal static int GetGroupCumulativeIndex(this GroupResult group, int index)
        {

            if (group.SubGroupsList == null)
                return index + group.ItemList.Count;
            else
            {
                index++;
                GetGroupCumulativeIndex(group.SubGroupsList, ref index);
                return index;
            }
        }

        /// <summary>
        /// Adds to index the number of display rows the groups occupy: one header per non-empty
        /// group, plus its records if it is an expanded bottom group, or its subgroups' rows if it
        /// is expanded. Example from 0: an expanded bottom group with 3 records and a collapsed
        /// group with 5 give 1 + 3 + 1 = 5.
        /// </summary>
        internal static void GetGroupCumulativeIndex(this List<GroupResult> groupList, ref int index)
        {
            for (int i = 0; i < groupList.Count; i++)
            {
                GroupResult groupResult = groupList[i];
                // Empty groups take no row at all, matching GetElementAtIndex.
                if (groupResult.ItemList.Count > 0)
                {
                    index = index + 1;
                    if (groupResult.IsBottomLevel && groupResult.IsExpand)
                        index = index + groupResult.ItemList.Count;
                    else if (groupResult.SubGroupsList != null && groupResult.IsExpand)
                        GetGroupCumulativeIndex(groupResult.SubGroupsList, ref index);
                }
            }
        }
        /// <summary>
        /// Mirrors GetGroupLastItem, but FirstOrDefault returns null instead of throwing when the
        /// bottom group's ItemList is empty.
        /// </summary>
        internal static object GetGroupFirstItem(this GroupResult group)
        {
            if (group.SubGroupsList == null)
                return group.ItemList.FirstOrDefault()!;
            else
                return group.SubGroupsList.GetGroupFirstItem();
        }

        internal static object GetGroupFirstItem(this List<GroupResult> groupList)
        {
            object? firstItem = null;
            for (int i = 0; i < groupList.Count; i++)
            {
                GroupResult groupResult = groupList[i];

                if (groupResult.SubGroupsList == null)
                {
                    // A collapsed bottom group is represented by its header row.
                    firstItem = groupResult.IsExpand ? groupResult.ItemList.FirstOrDefault() : groupResult;
                }
                else
                {
                    firstItem = groupResult.SubGroupsList.GetGroupFirstItem();
                }
            }
            return firstItem!;
        }

        /// <summary>
        /// Returns the row that follows item in display order, or null when none follows at this
        /// level; the DisplayItems enumerator calls it with its current row to get the next one.
        /// item may be a group header or a record; records are found with Contains, while the
        /// last-record checks compare references.
        /// </summary>
        internal static object? GetNextItem(this List<GroupResult> groups, object item)
        {
            object? nextitem = null;
            for (int i = 0; i < groups.Count; i++)
            {
                GroupResult groupResult = groups[i];
                if (groupResult.ItemList.Count > 0)
                {
                    // When item is this group's header, the next row is its first record if it is
                    // an expanded bottom group, its first subgroup if it is expanded, or else the
                    // next sibling group.
                    if (groupResult.Equals(item))
                    {
                        if (groupResult.ItemList.Count > 0 && groupResult.IsBottomLevel && groupResult.IsExpand)
                            nextitem = groupResult.ItemList[0];
                        else if (groupResult.IsExpand)
                            nextitem = groupResult.SubGroupsList![0];
                        else
                        {
                            if (groups.Last() != groupResult)  // NOTE: If last group layers are collapsed then NULL is returned for group.
                            {
                                var index = groups.IndexOf(groupResult);
                                nextitem = groups[index + 1];
                            }
                        }
                        // Once the header is matched the search stops, even if nextitem is still
                        // null.
                        break;
                    }
                    else
                    {
                        if (groupResult.SubGroupsList == null)
                        {
                            // Only records, not group headers, are looked up in a bottom group's
                            // ItemList.
                            if (item is not GroupResult && groupResult.ItemList.Contains(item))
                            {
                                // After a group's last record comes the next sibling group. If
                                // this is the last sibling, nextitem stays null here, and that
                                // case is handled one level up, where item equals GetGroupLastItem
                                // of the subgroup list.
                                if (groupResult.ItemList.Last() == item)
                                {
                                    if (i < groups.Count - 1)
                                        nextitem = groups[i + 1];
                                }
                                else
                                {
                                    // Otherwise the next record in the same group follows; with
                                    // records a, b, c and item b, index 1 gives c.
                                    var index = groupResult.ItemList.IndexOf(item);
                                    nextitem = groupResult.ItemList[index + 1];
                                }
                                break;
                            }
                        }
                        else
                        {
                            // If item is the last visible row of this group's subtree, the
                            // successor is this group's next sibling; otherwise the subtree is
                            // searched recursively.
                            if (groupResult.SubGroupsList.GetGroupLastItem() != item)
                                nextitem = GetNextItem(groupResult.SubGroupsList, item);
                            else
                            {
                                var index = groups.IndexOf(groupResult);
                                if (index < groups.Count - 1)
                                    nextitem = groups[index + 1];
                            }
                            // A null result means item is not in this group's subtree, so the loop
                            // goes on to later groups.
                            if (nextitem != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return nextitem!;
        }
    }
}
