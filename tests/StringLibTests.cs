/*
 * Round-trips arrays through StringLib's Array2Str and Str2Array. A mixed object array keeps its
 * ints, strings, null and DBNull, and DataColumns come back with their names.
 */
using System;
using System.Data;
using Framework.Lib;
using Xunit;

namespace Framework.Tests
{
    public class StringLibTests
    {
        [Fact]
        public void ArrayRoundTripKeepsValuesNullAndColumnNames()
        {
            object[] keys = { 3, "abc", null, DBNull.Value };
            object[] back = StringLib<object>.Str2Array(null, StringLib<object>.Array2Str(keys));
            Assert.Equal(keys, back);

            DataColumn[] columns = { new DataColumn("ID"), new DataColumn("Code") };
            DataColumn[] into = new DataColumn[2];
            // Here the results are written into the supplied array of two, and the return value is
            // not used.
            StringLib<DataColumn>.Str2Array(into, StringLib<DataColumn>.Array2Str(columns));
            Assert.Equal(new[] { "ID", "Code" }, Array.ConvertAll(into, c => c.ColumnName));
        }
    }
}
