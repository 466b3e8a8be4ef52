/*
 * Reflection-based helpers for describing sets of runtime properties. DynamicClass gives
 * subclasses a ToString that lists their public properties. DynamicProperty pairs a required name
 * with a required type. Signature wraps an ordered array of DynamicProperty so that two property
 * lists can be compared and hashed as one value.
 */
using System.Text;
using System.Reflection;

namespace Syncfusion.Maui.DataSource
{
    public abstract class DynamicClass
    {
        public override string ToString()
        {
            // Only properties declared on the runtime type itself, not inherited ones, and with a
            // public getter are listed. Example: properties A = 1 and B = "x" format as {A=1,
            // B=x}; a null value adds nothing after the equals sign.
            var propinfo = GetType().GetTypeInfo().DeclaredProperties.Where(p => p.GetMethod?.IsPublic == true).ToArray();
            
            var sb = new StringBuilder();
            sb.Append("{");
            
            for (int i = 0; i < propinfo!.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(propinfo[i].Name);
                sb.Append("=");
                sb.Append(propinfo[i].GetValue(this, null));
            }

            sb.Append("}");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Represents the DynamicProperty class.
    /// </summary>
    public class DynamicProperty
    {
        private string name;
        private Type type;

        /// <summary>
        /// Initializes a new instance of the DynamicProperty class.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="type">Type of the property.</param>
        public DynamicProperty(string name, Type type)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (type == null) throw new ArgumentNullException("type");
            this.name = name;
            this.type = type;
        }

        /// <summary>
        /// Gets the Name of the property.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the Type of the property.
        /// </summary>
        public Type Type
        {
            get { return type; }
        }
    }

    internal class Signature : IEquatable<Signature>
    {
        public int HashCode;
        public DynamicProperty[] Properties;

        /// <summary>
        /// XOR combines each name's and type's hash, so the hash ignores property order while
        /// Equals does not; signatures that are equal still share a hash.
        /// </summary>
        public Signature(IEnumerable<DynamicProperty> properties)
        {
            Properties = properties.ToArray();
            HashCode = 0;
            foreach (DynamicProperty p in properties)
            {
                HashCode ^= p.Name.GetHashCode() ^ p.Type.GetHashCode();
            }
        }

        /// <summary>
        /// Equal only when both lists have the same length and match in name and type position by
        /// position.
        /// </summary>
        public bool Equals(Signature other)
        {
            if (Properties.Length != other.Properties.Length) return false;
            for (int i = 0; i < Properties.Length; i++)
            {
                if (Properties[i].Name != other.Properties[i].Name ||
                    Properties[i].Type != other.Properties[i].Type) return false;
            }
            return true;
        }

        public override bool Equals(object? obj)
        {
            return obj is Signature ? Equals((Signature)obj) : false;
        }

        public override int GetHashCode()
        {
            return HashCode;
        }
    }
}
