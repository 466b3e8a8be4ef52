using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataSource;

/// <summary>
/// Represents a filter definition.
/// </summary>
public class FilterDefinition : IFilterDefinition
{
    #region Private

    private FilterBehavior filterBehaviour ;

    private string mappingName;

    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets the filter behavior.
    /// </summary>
    public FilterBehavior FilterBehavior
    {
        get { return filterBehaviour; }
        set
        {
            filterBehaviour = value;
        }
    }

    /// <summary>
    /// Gets the predicates.
    /// </summary>
    public ObservableCollection<FilterPredicate> FilterPredicates
    {
        get { return filterPredicates; }
    }

    /// <summary>
    /// Gets or sets the name of the mapping.
    /// </summary>
    public string MappingName
    {
        get { return mappingName; }
        set
        {
            mappingName = value;
        }
    }
    #endregion

    #region Members

    private ObservableCollection<FilterPredicate> filterPredicates = new ObservableCollection<FilterPredicate>();
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="FilterDefinition"/> class.
    /// </summary>
    public FilterDefinition()
    {

    }
    #endregion
}
