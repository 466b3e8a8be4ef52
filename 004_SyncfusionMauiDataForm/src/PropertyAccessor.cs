/*
 * Turns one PropertyInfo into an object-typed getter and setter, each an expression tree compiled
 * once in the constructor so later calls skip reflection. The getter casts the instance to the
 * declaring type and boxes the result. An accessor that cannot be built stays null, and then
 * GetValue returns null and SetValue does nothing.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Reads and writes one property through delegates compiled once from expressions.
    /// </summary>
    class PropertyAccessor : IPropertyAccessor
    {
        private readonly Func<object, object> getter;

        private readonly Action<object, object> setter;

        internal PropertyAccessor(PropertyInfo propertyInfo)
        {
            var instance = Expression.Parameter(typeof(object), "instance");
            var value = Expression.Parameter(typeof(object), "value");
            // Static properties are read and set with no target, so the instance argument is
            // ignored for them.
            var isStatic = (propertyInfo.GetMethod ?? propertyInfo.SetMethod)!.IsStatic;
            var target = isStatic ? null : Expression.Convert(instance, propertyInfo.DeclaringType!);
            if (propertyInfo.CanRead)
            {
                var property = Expression.Property(target, propertyInfo);
                getter = Expression.Lambda<Func<object, object>>(Expression.Convert(property, typeof(object)), instance).Compile();
            }

            // A struct reached through an object reference is a copy, so it gets no setter.
            if (propertyInfo.CanWrite && !propertyInfo.DeclaringType!.IsValueType)
            {
                // The cast to the property type happens when the setter runs, so a wrongly typed
                // value throws at that point.
                var assign = Expression.Assign(Expression.Property(target, propertyInfo), Expression.Convert(value, propertyInfo.PropertyType));
                setter = Expression.Lambda<Action<object, object>>(assign, instance, value).Compile();
            }
        }

        public object GetValue(object instance)
        {
            return getter?.Invoke(instance);
        }

        public void SetValue(object instance, object value)
        {
            setter?.Invoke(instance, value);
        }
    }
}
