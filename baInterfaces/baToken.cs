/*
 * Builds, from a DataTable's schema, a set of fields keyed by column name, each holding its
 * DataColumn and a value to write. The constructor walks the columns once to fill the dictionary
 * and remember the AutoIncrement column. It then maps the primary key columns to the same baField
 * objects, so a value set through Fields is also seen through PrimaryKeys and AutoField. Values
 * start as null and are filled in by the caller.
 */
using System.Collections.Generic;
using System.Data;

namespace Framework.baInterfaces
{
    /// <summary>
    /// The fields of a table row that TableModel writes: each column with the value to write
    /// </summary>
    public class baToken
    {
        private string tableName;
        private Dictionary<string, baField> fields = new Dictionary<string, baField>();
        private baField autoField = null;
        private List<baField> primaryKeys = new List<baField>();

        public baToken(DataTable table)
        {
            tableName = table.TableName;
            foreach (DataColumn dc in table.Columns)
            {
                baField fld = new baField(dc);
                fields.Add(dc.ColumnName, fld);
                if (dc.AutoIncrement)
                    autoField = fld;
            }
            foreach (DataColumn dc in table.PrimaryKey)
                primaryKeys.Add(fields[dc.ColumnName]);
        }

        public string TableName { get { return tableName; } }

        public int Count { get { return fields.Count; } }

        /// <summary>
        /// Field name to field, in column order
        /// </summary>
        public Dictionary<string, baField> Fields { get { return fields; } }

        public baField this[string fieldName] { get { return fields[fieldName]; } }

        /// <summary>
        /// The AutoIncrement column
        /// </summary>
        public baField AutoField { get { return autoField; } }

        /// <summary>
        /// Each call returns a new array built from the list.
        /// </summary>
        public baField[] PrimaryKeys { get { return primaryKeys.ToArray(); } }

        public class baField
        {
            private DataColumn column;

            public baField(DataColumn column)
            {
                this.column = column;
            }

            public DataColumn Column { get { return column; } }

            public object FieldValue { get; set; }

            public bool IsAuto { get { return column.AutoIncrement; } }

            public int Size { get { return column.MaxLength; } }

            /// <summary>
            /// Decimal columns report 18, and every other type reports 0.
            /// </summary>
            public byte Precision { get { return (byte)(column.DataType == typeof(decimal) ? 18 : 0); } }
        }
    }
}
