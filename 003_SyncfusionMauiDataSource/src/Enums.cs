// The enums and the filter interface that GroupList, DisplayItems,
// FilterPredicate and FilterDefinition name.
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Defines where records added to the source are placed.
    /// </summary>
    public enum LiveDataUpdateMode
    {
        /// <summary>New records keep the position the source gives them.</summary>
        None,

        /// <summary>New records are placed by the sort descriptors.</summary>
        AllowDataShaping,
    }

    /// <summary>
    /// Defines the state of the view.
    /// </summary>
    public enum CollectionViewFlags
    {
        /// <summary>The view is up to date.</summary>
        None,

        /// <summary>The view must be rebuilt before it is read.</summary>
        NeedToRefresh,
    }

    /// <summary>
    /// Defines how a filter value is compared.
    /// </summary>
    public enum FilterType
    {
        Equal,
        NotEqual,
        LessThan,
        GreaterThan,
        Contains,
    }

    /// <summary>
    /// Defines how predicates are joined.
    /// </summary>
    public enum PredicateType
    {
        And,
        Or,
    }

    /// <summary>
    /// Defines whether values are compared as strings or as their own types.
    /// </summary>
    public enum FilterBehavior
    {
        StringTyped,
        StronglyTyped,
    }

    /// <summary>
    /// Defines a filter on one property.
    /// </summary>
    public interface IFilterDefinition
    {
        /// <summary>Gets or sets the name of the property.</summary>
        string MappingName { get; set; }

        /// <summary>Gets or sets the filter behavior.</summary>
        FilterBehavior FilterBehavior { get; set; }

        /// <summary>Gets the predicates.</summary>
        ObservableCollection<FilterPredicate> FilterPredicates { get; }
    }
}
