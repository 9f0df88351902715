using System.Collections;
using System.Linq;
using System.Reflection;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Builds the values that the cloud connector compares between two retrievals.
    /// </summary>
    public static class ReportListBuilder
    {
        private const uint FnvOffsetBasis = 2166136261;
        private const uint FnvPrime = 16777619;

        /// <summary>
        /// Hashes the text of every public property value of every item, in order, with FNV-1a, so
        /// the same items give the same hash in every process and on every machine. An array value
        /// counts with each of its elements. A null array gives 0.
        /// </summary>
        public static int GenerateHashCode<T>(T[] items)
        {
            if (items == null)
            {
                return 0;
            }

            uint hash = FnvOffsetBasis;
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (T item in items)
            {
                foreach (PropertyInfo property in properties)
                {
                    object value = property.GetValue(item, null);
                    IEnumerable values = value as IEnumerable;
                    string text = (value is string || values == null)
                        ? string.Concat(value)
                        : string.Join("\u001e", values.Cast<object>());

                    // Each value ends with a separator, so that ("ab", "c") and ("a", "bc") differ.
                    foreach (char character in text + "\u001f")
                    {
                        hash = unchecked((hash ^ character) * FnvPrime);
                    }
                }
            }

            return unchecked((int)hash);
        }
    }
}
