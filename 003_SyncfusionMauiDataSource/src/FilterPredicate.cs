namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Defines the filterpredicate.
    /// </summary>
    public class FilterPredicate
    {
        /// <summary>
        /// Gets or sets the filtertype.
        /// </summary>
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Gets or sets the filtervalue.
        /// </summary>
        public object? FilterValue { get; set; }

        /// <summary>
        /// Gets or sets the predictetype.
        /// </summary>
        public PredicateType PredicateType { get; set; }

        /// <summary>
        /// Gets or sets the filterbehaviour.
        /// </summary>
        public FilterBehavior FilterBehavior { get; set; }
        
        /// <summary>
        /// Enables the filtering based on case-sensitive.
        /// </summary>
        public bool IsCaseSensitive { get; set; }
    }
}
