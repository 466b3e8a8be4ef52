// One group of the group tree that GroupList builds and
// DisplayItems and DataSourceHelper walk.
namespace Syncfusion.Maui.DataSource.Extensions
{
    /// <summary>
    /// Represents a group of records with the same key.
    /// </summary>
    public class GroupResult
    {
        /// <summary>Gets the key of the group.</summary>
        public object Key { get; internal set; }

        /// <summary>Gets the number of records in the group.</summary>
        public int Count { get; internal set; }

        /// <summary>Gets the level of the group; top-level groups have level 1.</summary>
        public int Level { get; internal set; }

        /// <summary>Gets or sets whether the records of the group are shown.</summary>
        public bool IsExpand { get; set; }

        /// <summary>Gets the records of the group.</summary>
        public IEnumerable<object> Items { get; internal set; }

        /// <summary>Gets the sub-groups, or null for a bottom-level group.</summary>
        public IEnumerable<GroupResult> SubGroups { get; internal set; }

        internal List<object> ItemList { get; set; }

        internal List<GroupResult> SubGroupsList { get; set; }

        internal bool IsBottomLevel
        {
            get { return this.SubGroupsList == null; }
        }

        internal DisplayItems DisplayItems { get; set; }
    }
}
