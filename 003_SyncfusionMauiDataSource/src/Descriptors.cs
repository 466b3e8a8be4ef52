// The sort and group descriptors and the default group comparer
// that GroupList uses.
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Describes a sort on one property.
    /// </summary>
    public class SortDescriptor
    {
        /// <summary>Gets or sets the name of the property to sort by.</summary>
        public string PropertyName { get; set; }

        /// <summary>Gets or sets the sort direction.</summary>
        public ListSortDirection Direction { get; set; }

        /// <summary>Gets or sets the comparer that orders the groups of this property.</summary>
        public object Comparer { get; set; }
    }

    /// <summary>
    /// Describes a grouping by one property.
    /// </summary>
    public class GroupDescriptor
    {
        /// <summary>Gets or sets the name of the property to group by.</summary>
        public string PropertyName { get; set; }

        /// <summary>Gets or sets the comparer that orders the groups.</summary>
        public IComparer<GroupResult> Comparer { get; set; }
    }

    /// <summary>
    /// A comparer whose direction the sort descriptor sets.
    /// </summary>
    public interface ISortDirection
    {
        /// <summary>Gets or sets the sort direction.</summary>
        ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// Orders groups by their keys.
    /// </summary>
    public class GroupResultComparer : IComparer<GroupResult>, ISortDirection
    {
        /// <summary>Gets or sets the sort direction.</summary>
        public ListSortDirection SortDirection { get; set; }

        /// <summary>Compares the keys of two groups.</summary>
        public int Compare(GroupResult x, GroupResult y)
        {
            int result = Comparer<object>.Default.Compare(x.Key, y.Key);
            return this.SortDirection == ListSortDirection.Descending ? -result : result;
        }
    }
}
