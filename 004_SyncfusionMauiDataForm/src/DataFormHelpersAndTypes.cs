using System;
using System.Linq;
using System.Reflection;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Holds the single accessor cache that every read and write in PropertyInfoHelper goes
    /// through. The setter lets the whole cache instance be replaced, which changes what every
    /// later lookup returns.
    /// </summary>
    static class FastReflectionCaches
    {
        /// <summary>
        /// Runs before the first access to the class, so PropertyAccessorCache is set before any
        /// helper uses it, unless it is later assigned null.
        /// </summary>
        static FastReflectionCaches()
        {
            PropertyAccessorCache = new PropertyAccessorCache();
        }

        /// <summary>
        /// Typed as the interface, so any IFastReflectionCache keyed by PropertyInfo can be swapped
        /// in without changing callers.
        /// </summary>
        internal static IFastReflectionCache<System.Reflection.PropertyInfo, IPropertyAccessor> PropertyAccessorCache { get; set; }
    }

    /// <summary>
    /// The base class calls Create only on a cache miss, so each PropertyInfo gets one
    /// PropertyAccessor that is kept until ClearCache runs.
    /// </summary>
    class PropertyAccessorCache : FastReflectionCache<System.Reflection.PropertyInfo, IPropertyAccessor>
    {
        protected override IPropertyAccessor Create(System.Reflection.PropertyInfo key)
        {
            return new PropertyAccessor(key);
        }
    }

    /// <summary>
    /// Wraps a MethodInfo in a delegate compiled once in the constructor, so each later call runs
    /// that compiled delegate instead of calling MethodInfo.Invoke.
    /// </summary>
    class MethodInvoker : IMethodInvoker
    {
        /// <summary>
        /// Set once in the constructor and never replaced. It takes the target instance and a
        /// positional argument array and returns the boxed result.
        /// </summary>
        private readonly System.Func<object, object[], object> invoker;

        internal MethodInvoker(System.Reflection.MethodInfo methodInfo)
        {
            // The expression compile happens here, so building an invoker is the costly step and
            // each Invoke afterwards is a plain delegate call.
            invoker = CreateInvokeDelegate(methodInfo);
        }

        /// <summary>
        /// This explicit interface member only forwards, so callers going through IMethodInvoker
        /// and internal callers share the same compiled delegate.
        /// </summary>
        object IMethodInvoker.Invoke(object instance, params object[] parameters)
        {
            return Invoke(instance, parameters);
        }

        internal object Invoke(object instance, params object[] parameters)
        {
            // Arguments are matched by position. The array must have at least one element per
            // method parameter, or the compiled array index throws. Each element must convert to
            // its parameter's type, or the compiled conversion throws.
            return invoker.Invoke(instance, parameters);
        }

        /// <summary>
        /// Builds the lambda (object instance, object[] parameters). It casts the instance to the
        /// declaring type, casts each array element to its parameter type, calls the method and
        /// boxes the result.
        /// </summary>
        private static System.Func<object, object[], object> CreateInvokeDelegate(System.Reflection.MethodInfo methodInfo)
        {
            var instanceParameter = System.Linq.Expressions.Expression.Parameter(typeof(object), "instance");
            var argumentsParameter = System.Linq.Expressions.Expression.Parameter(typeof(object[]), "parameters");
            var arguments = new System.Collections.Generic.List<System.Linq.Expressions.Expression>();
            var parameters = methodInfo.GetParameters();
            // For a method (int a, string b), this loop produces the call arguments
            // (int)parameters[0] and (string)parameters[1].
            for (int i = 0; i < parameters.Length; i++)
            {
                var index = System.Linq.Expressions.Expression.ArrayIndex(argumentsParameter, System.Linq.Expressions.Expression.Constant(i));
                // Converting from object to a value-type parameter is an unbox, so a null element
                // for such a parameter fails when the delegate runs.
                var argument = System.Linq.Expressions.Expression.Convert(index, parameters[i].ParameterType);
                arguments.Add(argument);
            }

            // Static methods, and methods without a declaring type, get a null instance
            // expression, which Expression.Call treats as a static call. The instance passed to
            // the delegate is then ignored.
            var instanceExpression = (methodInfo.IsStatic || methodInfo.DeclaringType == null) ? null : System.Linq.Expressions.Expression.Convert(instanceParameter, methodInfo.DeclaringType);
            var methodCall = System.Linq.Expressions.Expression.Call(instanceExpression, methodInfo, arguments);

            // A void call has no value to convert to object, so it needs its own Action lambda
            // instead of the boxing path below.
            if (methodCall.Type == typeof(void))
            {
                var execute = System.Linq.Expressions.Expression.Lambda<Action<object, object[]>>(methodCall, instanceParameter, argumentsParameter).Compile();

                // Wraps the Action so every invoker has the same Func shape. A void method returns
                // a new object on each call, never null.
                return (instance, parameters) =>
                {
                    execute.Invoke(instance, parameters);
                    return new object();
                };
            }
            else
            {
                // The boxing conversion lets value-type return values fit the object result.
                // Reference-type results pass through as they are.
                var result = System.Linq.Expressions.Expression.Convert(methodCall, typeof(object));
                var lambda = System.Linq.Expressions.Expression.Lambda<Func<object, object[], object>>(result, instanceParameter, argumentsParameter);
                return lambda.Compile();
            }
        }
    }

    /// <summary>
    /// Base for caches that build each value lazily. Get returns a stored value or calls the
    /// derived Create and stores the result. ClearCache empties the store, so the next Get for any
    /// key builds its value again.
    /// </summary>
    abstract class FastReflectionCache<TKey, TValue> : IFastReflectionCache<TKey, TValue>
     where TKey : class
    {
        /// <summary>
        /// Keys are compared by the key type's own equality. With PropertyInfo keys, each reflected
        /// property is one entry.
        /// </summary>
        readonly System.Collections.Concurrent.ConcurrentDictionary<TKey, TValue> cache = new System.Collections.Concurrent.ConcurrentDictionary<TKey, TValue>();

        public TValue Get(TKey key)
        {
            // Fast path: a hit returns without taking any lock.
            if (cache.TryGetValue(key, out var value))
            {
                return value;
            }

            // The lock is taken on the key object itself. Callers asking for the same key wait
            // here, while callers with different keys do not contend on this lock.
            lock (key)
            {
                // Checks again after taking the lock, so two callers that both missed do not both
                // run Create for the same key. The second caller finds the value the first one
                // stored.
                if (!cache.TryGetValue(key, out value))
                {
                    value = Create(key);
                    // Indexer assignment never throws on an existing key, unlike Add.
                    cache[key] = value;
                }
            }

            return value;
        }

        /// <summary>
        /// Derived caches define how a value is built for a key. Get calls it only on a miss, while
        /// holding the lock on that key.
        /// </summary>
        protected abstract TValue Create(TKey key);

        public void ClearCache()
        {
            // After clearing, every key goes back through Create on its next Get.
            cache.Clear();
        }
    }

    /// <summary>
    /// Chooses where a DataFormItem's value lives and reads or writes it there: the item manager,
    /// the item's PropertyInfo, or a dotted or indexed path walked from the data object.
    /// </summary>
    static class PropertyInfoHelper
    {
        /// <summary>
        /// Returns null for any missing input instead of throwing, so callers can treat an
        /// unreadable field as having no value.
        /// </summary>
        internal static object GetValue(IDataFormInfo dataForm, DataFormItem dataFormItem)
        {
            // Bails out early when there is no form, the item has no form info, or the item has no
            // field name.
            if (dataForm == null || dataFormItem.DataFormInfo == null || dataFormItem.FieldName == null || dataForm.DataObject == (object)string.Empty)
            {
                return null;
            }

            // With no data object and manually defined items, values are held by the item manager.
            // It is asked directly, keyed by the item. This test reads the item's own
            // DataFormInfo, while the reads below use the dataForm argument's DataObject.
            if (dataFormItem.DataFormInfo.DataObject == null && dataFormItem.DataFormInfo.ItemManager != null && !dataFormItem.DataFormInfo.AutoGenerateItems)
            {
                return dataFormItem.DataFormInfo.ItemManager.GetValue(dataFormItem);
            }

            if (dataForm.DataObject == null)
                return null;

            // A name such as "Name" is plain, while "Address.City" and "Phones[0]" take the path
            // walk below.
            bool isComplexType = dataFormItem.FieldName.Contains(".") || dataFormItem.FieldName.Contains("[");

            if (!isComplexType)
            {
                // A plain field whose PropertyInfo was never resolved cannot be read, so it yields
                // null.
                if (dataFormItem.PropertyInfo == null)
                {
                    return null;
                }

                // The null-conditional covers a cache that returns no accessor. The compiled
                // getter runs against dataForm.DataObject.
                return FastReflectionCaches.PropertyAccessorCache.Get(dataFormItem.PropertyInfo)?.GetValue(dataForm.DataObject);
            }
            else
            {
                // "Address.City" becomes ["Address", "City"]. A segment such as "Phones[1]" keeps
                // its brackets and is parsed inside the walk.
                var propertyNameList = dataFormItem.FieldName.Split('.');
                return GetComplexPropertyValue(propertyNameList, dataForm.DataObject);
            }
        }

        /// <summary>
        /// Mirrors GetValue: the same three routes, except that the incoming value may first be
        /// converted to the item's property type.
        /// </summary>
        internal static void SetValue(IDataFormInfo dataForm, object? value, DataFormItem dataFormItem)
        {
            if (dataForm == null || dataFormItem.DataFormInfo == null || dataFormItem.FieldName == null)
            {
                return;
            }

            // Same item-manager route as in GetValue, so writes land where reads come from.
            if (dataFormItem.DataFormInfo.DataObject == null && dataFormItem.DataFormInfo.ItemManager != null && !dataFormItem.DataFormInfo.AutoGenerateItems)
            {
                dataFormItem.DataFormInfo.ItemManager.SetValue(dataFormItem, value);
                return;
            }

            // Conversion runs only when PropertyInfo is known and the runtime type differs. For
            // example, a string "42" bound for an int property becomes 42, parsed with invariant
            // number rules so '.' is always the decimal separator. For path names, this
            // PropertyInfo's type decides what the final setter receives.
            if (value != null && (dataFormItem.PropertyInfo != null && dataFormItem.PropertyInfo.PropertyType != value.GetType()))
            {
                value = DataSource.Extensions.ValueConvert.ChangeType(value, dataFormItem.PropertyInfo.PropertyType, System.Globalization.NumberFormatInfo.InvariantInfo);
            }

            bool isComplexType = dataFormItem.FieldName.Contains(".") || dataFormItem.FieldName.Contains("[");

            if (!isComplexType)
            {
                // Unresolved or read-only properties are skipped silently, without an exception.
                if (dataFormItem.PropertyInfo == null || !dataFormItem.PropertyInfo.CanWrite)
                {
                    return;
                }

                // Writes into dataForm.DataObject through the cached compiled setter.
                FastReflectionCaches.PropertyAccessorCache.Get(dataFormItem.PropertyInfo)?.SetValue(dataForm.DataObject, value);
            }
            else
            {
                var propertyNameList = dataFormItem.FieldName.Split('.');
                // The PropertyInfo is passed along, but the walk resolves every segment again by
                // name from the data object.
                SetComplexPropertyValue(propertyNameList, dataFormItem.PropertyInfo, dataForm.DataObject, value);
            }
        }

        /// <summary>
        /// Walks the path one segment at a time. Each segment is split into a property name and an
        /// optional bracket index, the property is read through the cache, and an indexed result is
        /// then indexed as an array or through its "Item" indexer. A missing property or null value
        /// at any step returns null. Example: ["Orders[2]", "Total"] reads Orders, takes element 2,
        /// then reads Total from it.
        /// </summary>
        internal static object? GetComplexPropertyValue(string[] propertyNameList, object dataObject)
        {
            object localValue = dataObject;

            for (int i = 0; i < propertyNameList.Length; i++)
            {
                string? propName = propertyNameList[i];
                string indexerValue = string.Empty;

                // For the segment "Orders[2]", propName becomes "Orders" and indexerValue becomes "2".
                // For a plain segment, IsIndexerProperty returns false and leaves both strings as
                // they were.
                var isIndexerProperty = IsIndexerProperty(ref propName, ref indexerValue);

                // The lookup uses the runtime type of the current object, so properties declared
                // on a derived type are found even when the parent property's declared type is a
                // base type.
                var rproperty = localValue.GetType().GetRuntimeProperty(propName);
                if (rproperty != null)
                {
                    localValue = FastReflectionCaches.PropertyAccessorCache.Get(rproperty)?.GetValue(localValue);
                }
                else
                {
                    return null;
                }

                // A null value midway ends the walk, so "Address.City" with a null Address gives
                // null rather than an exception.
                if (localValue == null)
                {
                    return null;
                }

                if (isIndexerProperty)
                {
                    // Arrays are indexed by integer. Convert.ToInt32 throws FormatException for a
                    // non-numeric index such as "[a]".
                    if (localValue.GetType().IsArray)
                    {
                        var indexValue = Convert.ToInt32(indexerValue);
                        var tempArray = ((Array)localValue);
                        localValue = tempArray.GetValue(indexValue);
                    }
                    else
                    {
                        // Other collections are indexed through the first public property named
                        // "Item", which is the default indexer name. The index text is converted
                        // to the indexer's first parameter type, so a string key works for a
                        // string-keyed dictionary. If no "Item" property exists, the collection
                        // itself stays as the current value.
                        var indexerPropertyInfo = localValue.GetType().GetProperties().FirstOrDefault(item => item.Name == "Item");
                        if (indexerPropertyInfo != null)
                        {
                            var parameters = indexerPropertyInfo.GetIndexParameters();
                            var indexValue = Convert.ChangeType(indexerValue, parameters[0].ParameterType);
                            localValue = indexerPropertyInfo.GetValue(localValue, new object[] { indexValue });
                        }
                    }

                    if (localValue == null)
                    {
                        return null;
                    }
                }

                if (i == propertyNameList.Length)
                {
                    break;
                }
            }
            return localValue;
        }

        /// <summary>
        /// Splits off the last segment as propertyName and returns the object that owns it. For
        /// example, "Address.City" returns the Address object and sets propertyName to "City". For
        /// a plain name the remaining path is empty, the walk does not run, and
        /// dataFormItemInfo.DataObject itself is returned.
        /// </summary>
        internal static object? GetComplexDataObject(DataFormItem dataFormItem, IDataFormItemInfo dataFormItemInfo, out string? propertyName)
        {
            var propertyNameList = dataFormItem.FieldName.Split('.');
            propertyName = propertyNameList[propertyNameList.Length - 1];
            // Shrinking the array by one drops the final segment, so only the owner's path is
            // walked.
            System.Array.Resize(ref propertyNameList, propertyNameList.Length - 1);
            return GetComplexPropertyValue(propertyNameList, dataFormItemInfo.DataObject);
        }

        /// <summary>
        /// Same walk as GetComplexPropertyValue, but the last segment is written instead of read. A
        /// plain last segment goes through its property setter, and an indexed one into the array
        /// element or through the collection's "Item" indexer. A missing property, a read-only
        /// target or a null value along the way ends the call silently.
        /// </summary>
        static void SetComplexPropertyValue(string[] propertyNameList, System.Reflection.PropertyInfo? propertyInfo, object dataObject, object? value)
        {
            object localValue = dataObject;

            for (int i = 0; i < propertyNameList.Length; i++)
            {
                string indexerValue = string.Empty;
                string? propName = propertyNameList[i];

                var isIndexerProperty = IsIndexerProperty(ref propName, ref indexerValue);

                var rproperty = localValue.GetType().GetRuntimeProperty(propName);
                if (rproperty == null)
                {
                    return;
                }

                // On a plain last segment, the setter is applied to the object reached so far. For
                // "Address.City", City is set on the Address object.
                if (i == propertyNameList.Length - 1 && !isIndexerProperty)
                {
                    if (!rproperty.CanWrite)
                    {
                        return;
                    }

                    FastReflectionCaches.PropertyAccessorCache.Get(rproperty)?.SetValue(localValue, value);
                    return;
                }

                // Intermediate segments, and an indexed last segment, read the property first so
                // the walk can step into the object or collection.
                localValue = FastReflectionCaches.PropertyAccessorCache.Get(rproperty)?.GetValue(localValue);

                if (localValue == null)
                {
                    return;
                }

                if (isIndexerProperty)
                {
                    if (localValue.GetType().IsArray)
                    {
                        var indexValue = Convert.ToInt32(indexerValue);
                        var tempArray = ((Array)localValue);
                        // An indexed last segment on an array stores value in that element.
                        if (i == propertyNameList.Length - 1)
                        {
                            tempArray.SetValue(value, indexValue);
                            return;
                        }

                        localValue = tempArray.GetValue(indexValue);
                    }
                    else
                    {
                        // Non-array collections need a public "Item" indexer for the walk to
                        // continue. Without one the call ends without writing.
                        var indexerPropertyInfo = localValue.GetType().GetProperties().FirstOrDefault(item => item.Name == "Item");
                        if (indexerPropertyInfo == null)
                        {
                            return;
                        }

                        var parameters = indexerPropertyInfo.GetIndexParameters();
                        var indexValue = Convert.ChangeType(indexerValue, parameters[0].ParameterType);
                        // An indexed last segment writes through the indexer. For example,
                        // "Scores[3]" on a List<int> stores value at position 3, and a read-only
                        // indexer ends the call instead.
                        if (i == propertyNameList.Length - 1)
                        {
                            if (!indexerPropertyInfo.CanWrite)
                            {
                                return;
                            }

                            indexerPropertyInfo.SetValue(localValue, value, new object[] { indexValue });
                            return;
                        }

                        // On an intermediate segment, the walk steps into the element and
                        // continues with the next segment.
                        localValue = indexerPropertyInfo.GetValue(localValue, new object[] { indexValue });
                    }

                    if (localValue == null)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Splits "Name[idx]" into "Name" and "idx" and returns true. Without '[', it returns false
        /// and leaves both arguments unchanged. Only the first bracket pair counts, so "a[1][2]"
        /// yields "a" and "1". A '[' with no ']' gives a negative Substring length, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static bool IsIndexerProperty(ref string? propName, ref string indexerValue)
        {
            if (propName != null)
            {
                var openIndex = propName.IndexOf('[');
                if (openIndex > -1)
                {
                    var closeIndex = propName.IndexOf(']');
                    indexerValue = propName.Substring(openIndex + 1, closeIndex - openIndex - 1);
                    propName = propName.Substring(0, openIndex);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Represents options for validating a member within the annotations model.
    /// </summary>
    /// <remarks>
    /// Use this validator attribute to generate the error message used when marking an editor invalid on the smart Form.
    /// </remarks>
    [System.AttributeUsage(AttributeTargets.Property)]
    public sealed class DataFormDateRangeAttribute : System.ComponentModel.DataAnnotations.ValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormDateRangeAttribute"/> class.
        /// </summary>
        public DataFormDateRangeAttribute()
        {
            // An empty MinimumDate or MaximumDate means that side is unbounded. DisplayFormat is
            // used only to parse these two bounds, never the value being validated.
            this.MinimumDate = string.Empty;
            this.MaximumDate = string.Empty;
            this.DisplayFormat = "dd/MM/yyyy";
        }

        /// <summary>
        /// Gets or sets the min date value of date range restriction.
        /// </summary>
        public string? MinimumDate { get; set; }

        /// <summary>
        /// Gets or sets the max date value of date range restriction.
        /// </summary>
        public string? MaximumDate { get; set; }

        /// <summary>
        /// Gets or sets the display format of the date range.
        /// </summary>
        public string? DisplayFormat { get; set; }

        /// <summary>
        /// Checks whether the specified value is valid with respect to given <see cref="DataFormDateRangeAttribute"/>.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>true if the specified value is valid; otherwise, false.</returns>
        public override bool IsValid(object? value)
        {
            // A null value fails, so a property carrying this attribute must hold a date to be
            // valid.
            if (value == null)
            {
                return false;
            }

            // The value is parsed from its ToString text with DateTime.TryParse under the current
            // culture. Unparseable text counts as invalid rather than throwing.
            if (!DateTime.TryParse(value.ToString(), out DateTime selectedDate))
            {
                return false;
            }

            if (this.MinimumDate != null && this.MinimumDate != string.Empty)
            {
                // ParseExact with a null provider uses the current culture. A bound whose text
                // does not match DisplayFormat throws FormatException instead of returning false.
                var parsedMinimumDate = DateTime.ParseExact(MinimumDate, DisplayFormat!, null);
                if (parsedMinimumDate > selectedDate)
                {
                    // The bounds are inclusive: a value equal to the minimum passes.
                    return false;
                }
            }

            if (this.MaximumDate != null && this.MaximumDate != string.Empty)
            {
                var parsedMaximumDate = DateTime.ParseExact(MaximumDate, DisplayFormat!, null);
                // The comparison includes time of day. With a date-only format, the maximum is
                // midnight of that day, so a selected value later that same day is rejected.
                if (parsedMaximumDate < selectedDate)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Represents options for displaying a member within the annotations model.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Property)]
    public sealed class DataFormDisplayOptionsAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormDisplayOptionsAttribute"/> class.
        /// </summary>
        public DataFormDisplayOptionsAttribute()
        {
            // Defaults: each item spans one row and one column, and its label is shown.
            this.RowSpan = 1;
            this.ColumnSpan = 1;
            this.ShowLabel = true;
            this.ValidMessage = string.Empty;
            // Both order values start at -1 unless assigned.
            this.RowOrder = -1;
            this.ItemsOrderInRow = -1;
        }

        /// <summary>
        /// Gets or sets the columnSpan value.
        /// </summary>
        public int ColumnSpan { get; set; }

        /// <summary>
        /// Gets or sets the rowSpan value.
        /// </summary>
        public int RowSpan { get; set; }

        /// <summary>
        /// Gets or sets the showLabel value.
        /// </summary>
        public bool ShowLabel { get; set; }

        /// <summary>
        /// Gets or sets the ValidMessage value.
        /// </summary>
        public string? ValidMessage { get; set; }

        /// <summary>
        /// Gets or sets the row order of data form item.
        /// </summary>
        public int RowOrder { get; set; }

        /// <summary>
        /// Gets or sets the order of components in the single row.
        /// </summary>
        public int ItemsOrderInRow { get; set; }
    }

    /// <summary>
    /// Represents options for display a member within the annotations model.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Property)]
    public sealed class DataFormValueConverterAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormValueConverterAttribute"/> class.
        /// </summary>
        /// <param name="converterType">The type of the converter.</param>
        public DataFormValueConverterAttribute(Type converterType)
        {
            // Only stores the type. Nothing here checks or instantiates it.
            ConverterType = converterType;
        }

        /// <summary>
        /// Gets a type of the converter to be assigned.
        /// </summary>
        /// <value>
        /// A type of the converter to be assigned.
        /// </value>
        public Type ConverterType { get; internal set; }
    }

    /// <summary>
    /// String values for this type in markup go through DataFormItemLengthConverter. The debugger
    /// shows an instance as value and unit, such as "100.Absolute".
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(DataFormItemLengthConverter))]
    [System.Diagnostics.DebuggerDisplay("{Value}.{UnitType}")]
    public readonly struct DataFormItemLength
    {
        /// <summary>
        /// Initialize new instance of <see cref="DataFormItemLength"/> with absolute length.
        /// </summary>
        /// <param name="value">Value of <see cref="DataFormItemLength"/>.</param>
        public DataFormItemLength(double value)
            : this(value, DataFormItemLengthUnitType.Absolute)
        {
        }

        /// <summary>
        /// Initialize new instance of <see cref="DataFormItemLength"/> with specified parameters.
        /// </summary>
        /// <param name="value">Value of the size.</param>
        /// <param name="type">Unit type of the size.</param>
        public DataFormItemLength(double value, DataFormItemLengthUnitType type)
        {
            // Negative and NaN values are clamped to 0, so -5 becomes 0. Positive infinity is
            // kept.
            this.Value = value < 0 || double.IsNaN(value) ? 0 : value;
            this.UnitType = type;
        }

        /// <summary>
        /// Gets the value of <see cref="DataFormItemLength"/>.
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// Gets the <see cref="DataFormItemLengthUnitType"/> of the <see cref="DataFormItemLength"/>.
        /// </summary>
        public DataFormItemLengthUnitType UnitType { get; }

        /// <summary>
        /// Gets a value indicates whether the <see cref="DataFormItemLength"/> width is star.
        /// </summary>
        public bool IsStar
        {
            // Star is one unit type among those in DataFormItemLengthUnitType. Single-argument
            // construction always gives Absolute.
            get { return this.UnitType == DataFormItemLengthUnitType.Star; }
        }

        /// <summary>
        /// Returns the <see cref="DataFormItemLength"/> with specified absolute value.
        /// </summary>
        /// <param name="absoluteValue">Absolute value of <see cref="DataFormItemLength"/>.</param>
        /// <returns>Returns new instance of <see cref="DataFormItemLength"/> with specified absolute value.</returns>
        public static implicit operator DataFormItemLength(double absoluteValue)
        {
            // Lets a plain double such as 120 be assigned wherever a length is expected, as an
            // absolute length.
            return new DataFormItemLength(absoluteValue);
        }

        /// <summary>
        /// Checks whether the specified object have same unit type and value.
        /// </summary>
        /// <param name="left">Instance of the <see cref="DataFormItemLength"/> to compare.</param>
        /// <param name="right">Instance of the <see cref="DataFormItemLength"/> to compare.</param>
        /// <returns>Returns true if the specified instances have same unit type and value, Otherwise false.</returns>
        public static bool operator ==(DataFormItemLength left, DataFormItemLength right)
        {
            // Delegates to the private Equals, so == and != follow its rule exactly.
            return left.Equals(right);
        }

        /// <summary>
        /// Checks whether the specified object have different unit type and value.
        /// </summary>
        /// <param name="left">Instance of the <see cref="DataFormItemLength"/> to compare.</param>
        /// <param name="right">Instance of the <see cref="DataFormItemLength"/> to compare.</param>
        /// <returns>Returns true if the specified objects have different unit type and value, Otherwise false.</returns>
        public static bool operator !=(DataFormItemLength left, DataFormItemLength right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns>Returns true if the specified object is equal to this instance. Otherwise, false otherwise.</returns>
        public override bool Equals(object? obj)
        {
            // A boxed non-length, including null, is never equal. A boxed length is unboxed and
            // compared by the private overload.
            return obj is DataFormItemLength && this.Equals((DataFormItemLength)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns> A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Multiplying the unit type's hash by 397 before the XOR keeps value and unit from
            // cancelling out. For example, 1 Star and 1 Absolute usually hash differently.
            return this.UnitType.GetHashCode() * 397 ^ this.Value.GetHashCode();
        }

        /// <summary>
        /// Returns the string representation of the data form item length property.
        /// </summary>
        /// <returns>A string representation of the current data form item length value.</returns>
        public override string ToString()
        {
            // A value of 1 with Star unit prints "1.Star". A fractional value adds another dot,
            // such as "0.5.Absolute" under a culture that uses '.' as the decimal separator.
            return $"{this.Value}.{this.UnitType}";
        }

        /// <summary>
        /// Checks whether the specified <see cref="DataFormItemLength"/>'s Data have same value.
        /// </summary>
        /// <param name="other">Instance of <see cref="DataFormItemLength"/> to compare.</param>
        /// <returns>Returns true if the instances of <see cref="DataFormItemLength"/> have same value. Otherwise false.</returns>
        private bool Equals(DataFormItemLength other)
        {
            // Two lengths match when both or neither are star and their values differ by less than
            // double.Epsilon. That is effectively exact equality, so 1 and 1.0000001 are unequal.
            return this.IsStar == other.IsStar && Math.Abs(this.Value - other.Value) < double.Epsilon;
        }
    }

    /// <summary>
    /// Represents the group item in data form control.
    /// </summary>
    public class DataFormGroupItem : DataFormViewItem
    {
        /// <summary>
        /// Identifies the <see cref="ColumnCount"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ColumnCountProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
                nameof(ColumnCount), typeof(int), typeof(DataFormGroupItem), 1, Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// Identifies the <see cref="Items"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ItemsProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(nameof(Items), typeof(System.Collections.ObjectModel.ObservableCollection<DataFormItem>), typeof(DataFormGroupItem), null, Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsExpandedProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
                nameof(IsExpanded), typeof(bool), typeof(DataFormGroupItem), true, Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// Identifies the <see cref="AllowExpandCollapse"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty AllowExpandCollapseProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
                nameof(AllowExpandCollapse), typeof(bool), typeof(DataFormGroupItem), true, Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// The Backing BindableProperty for the <see cref="HeaderTextStyle"/> property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty HeaderTextStyleProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(HeaderTextStyle),
            typeof(DataFormTextStyle),
            typeof(DataFormGroupItem),
            null,
            Microsoft.Maui.Controls.BindingMode.TwoWay,
            null,
            null,
            null,
            null,
            defaultValueCreator: (bindable) => DataFormViewHelper.GetDefaultGroupHeaderTextStyle());

        /// <summary>
        /// The Backing BindableProperty for the <see cref="HeaderBackground" /> property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty HeaderBackgroundProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(HeaderBackground),
            typeof(Microsoft.Maui.Controls.Brush),
            typeof(DataFormGroupItem),
            null,
            Microsoft.Maui.Controls.BindingMode.TwoWay,
            null,
            null,
            null,
            null,
            defaultValueCreator: bindable => new Microsoft.Maui.Controls.SolidColorBrush(Microsoft.Maui.Graphics.Colors.Black.WithAlpha(0.04f)));

        /// <summary>
        /// The Backing BindableProperty for the <see cref="ItemsPadding" /> property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ItemsPaddingProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
                nameof(ItemsPadding),
                typeof(Microsoft.Maui.Thickness),
                typeof(DataFormGroupItem),
                default(Microsoft.Maui.Thickness),
                Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// Identifies the <see cref="Name" /> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty NameProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(nameof(Name), typeof(string), typeof(DataFormGroupItem), string.Empty, Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// Internal bindable property with no public accessor. It holds the view assigned as this
        /// group's header.
        /// </summary>
        internal static readonly Microsoft.Maui.Controls.BindableProperty HeaderViewProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
                nameof(HeaderView), typeof(Microsoft.Maui.Controls.View), typeof(DataFormGroupItem), null, Microsoft.Maui.Controls.BindingMode.TwoWay);

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormGroupItem"/> class.
        /// </summary>
        public DataFormGroupItem()
        {
            // Assigned per instance because the bindable default is null, so each group starts
            // with its own empty collection.
            Items = new System.Collections.ObjectModel.ObservableCollection<DataFormItem>();
            // Sets 10 units of horizontal and 0 units of vertical padding on the group as a whole,
            // separate from ItemsPadding.
            Padding = new Microsoft.Maui.Thickness(10, 0);
            // Marks this view item as a group through the base class flag.
            IsGroup = true;
        }

        /// <summary>
        /// Gets or sets the ColumnCount value that indicates number of columns in group content.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return (int)GetValue(ColumnCountProperty);
            }

            set
            {
                SetValue(ColumnCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Items value that acts as a source for group content.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DataFormItem> Items
        {
            get
            {
                // Can return null if Items is explicitly set to null. OnBindingContextChanged
                // checks for that case.
                return (System.Collections.ObjectModel.ObservableCollection<DataFormItem>)GetValue(ItemsProperty);
            }

            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to expand or collapse the group content on initial load.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return (bool)GetValue(IsExpandedProperty);
            }

            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to expand/collapse the group content on tapping the group header.
        /// </summary>
        public bool AllowExpandCollapse
        {
            get
            {
                return (bool)GetValue(AllowExpandCollapseProperty);
            }

            set
            {
                SetValue(AllowExpandCollapseProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataFormTextStyle"/> for the header text.
        /// </summary>
        public DataFormTextStyle HeaderTextStyle
        {
            get
            {
                return (DataFormTextStyle)GetValue(HeaderTextStyleProperty);
            }

            set
            {
                SetValue(HeaderTextStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Brush description for the group header.
        /// </summary>
        public Microsoft.Maui.Controls.Brush HeaderBackground
        {
            get
            {
                return (Microsoft.Maui.Controls.Brush)GetValue(HeaderBackgroundProperty);
            }

            set
            {
                SetValue(HeaderBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Thickness value for the group items.
        /// </summary>
        public Microsoft.Maui.Thickness ItemsPadding
        {
            get
            {
                return (Microsoft.Maui.Thickness)GetValue(ItemsPaddingProperty);
            }

            set
            {
                SetValue(ItemsPaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data item's Name value.
        /// </summary>
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }

            set
            {
                SetValue(NameProperty, value);
            }
        }

        internal Microsoft.Maui.Controls.View? HeaderView
        {
            get
            {
                return (Microsoft.Maui.Controls.View?)GetValue(HeaderViewProperty);
            }

            set
            {
                SetValue(HeaderViewProperty, value);
            }
        }

        /// <summary>
        /// Called when the binding context of the DataFormGroupItem is changed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Runs the base handler first, then pushes the new context down to each item and the
            // header style, so bindings inside them resolve against the group's context.
            base.OnBindingContextChanged();
            if (Items != null)
            {
                foreach (DataFormItem item in Items)
                {
                    // SetInheritedBindingContext does not override a context that was set directly
                    // on the item, so only items without their own context follow the group's.
                    Microsoft.Maui.Controls.BindableObject.SetInheritedBindingContext(item, BindingContext);
                }
            }

            // HeaderTextStyle normally comes from its default value creator, so this check only
            // matters when it has been explicitly set to null.
            if (HeaderTextStyle != null)
            {
                SetInheritedBindingContext(HeaderTextStyle, BindingContext);
            }
        }
    }
}
