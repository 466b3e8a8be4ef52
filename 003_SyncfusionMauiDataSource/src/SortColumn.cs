namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// The SortColumn class defines the data to sort for SfDataGrid.
    /// It has the properties which are ColumnName and SortDirection.
    /// </summary>
    public class SortColumn
    {
        public SortColumn()
        {
            SortDirection = ListSortDirection.Ascending;
        }

        /// <summary>
        /// Gets or sets the ColumnName to sort for. 
        /// </summary>
        public string? ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ListSortDirection"/> to sort the required column data.
        /// </summary>
        public ListSortDirection SortDirection { get; set; }
    }
}
