using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Framework.Lib
{
    /// <summary>
    /// String helpers: empty strings and DBNull as null, arrays kept as one string (e.g. in the ViewState)
    /// </summary>
    public class StringLib<T>
    {
        public static string EmptyString2Null(string value)
        {
            // Only the exact empty string becomes null; whitespace and null come back unchanged.
            if (value == "")
                return null;
            return value;
        }

        /// <summary>
        /// DBNull reads as null
        /// </summary>
        public static T GetStringNull(object value)
        {
            if (value == null || value == DBNull.Value)
                return default(T);
            // The cast throws InvalidCastException when the value is not of type T, e.g. a boxed
            // int read as long.
            return (T)value;
        }

        /// <summary>
        /// Array to string; a DataColumn is kept by its name
        /// </summary>
        public static string Array2Str(T[] values)
        {
            object[] items = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                DataColumn dc = values[i] as DataColumn;
                // Only the name is stored, so Str2Array rebuilds a bare DataColumn without its
                // type or other settings.
                items[i] = dc != null ? dc.ColumnName : (object)values[i];
            }
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, items);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// String back to the array: fills the array passed, or a new one when it is null
        /// </summary>
        public static T[] Str2Array(T[] values, string str)
        {
            object[] items;
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
            {
                items = (object[])new BinaryFormatter().Deserialize(ms);
            }
            if (values == null)
                values = new T[items.Length];
            // Copies the shorter of the two lengths: 3 stored items into a 2-element array drop
            // the third, and a longer array keeps its tail.
            for (int i = 0; i < items.Length && i < values.Length; i++)
            {
                if (typeof(T) == typeof(DataColumn) && items[i] != null)
                    values[i] = (T)(object)new DataColumn((string)items[i]);
                else
                    values[i] = (T)items[i];
            }
            return values;
        }
    }
}
