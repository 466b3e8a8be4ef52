using System.Collections;

namespace Syncfusion.Maui.DataSource
{
    /// <summary>
    /// Defines the groupcontext.
    /// </summary>
    public class GroupContext
    {
        /// <summary>
        /// Gets or sets the childgroups.
        /// </summary>
        public List<GroupContext>? ChildGroups { get; set; }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Gets the details.
        /// </summary>
        public IEnumerable? Details { get; set; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public object? Key
        {
            get
            {
                if (Details != null)
                {
                    Type type = Details.GetType();

                    System.Reflection.PropertyInfo pInfo = type.GetProperties().Where(pi => pi.Name == "Key").FirstOrDefault()!;

                    return pInfo.GetValue(Details, null)!;
                }

                return null;
            }
        }
    }
}
