/*
 * Tests the data layer against a database reached through the MYSQL provider. Before each test,
 * the constructor points the shared DAL.DAL.Default settings at that provider, opens one DBase,
 * and rebuilds the Item table with three rows; Dispose closes the connection. xUnit creates a new
 * class instance for every fact, so each test starts from the same rows, with IDs 1 to 3. The
 * tests cover every read form, commit and rollback with TransactionEvent, writes through
 * TableModel and a baToken, type mapping per provider, and failures reported as baDALException.
 */
using System;
using System.Data;
using System.Data.Common;
using Framework.baInterfaces;
using Framework.DAL;
using Framework.Lib;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The data layer on the MariaDB that run-tests.sh starts, through the MYSQL provider
    /// </summary>
    public class DALTests : IDisposable
    {
        /// <summary>
        /// One connection per test instance: it is opened in the constructor and closed in Dispose,
        /// and every test uses it.
        /// </summary>
        private readonly DBase db = new DBase();

        public DALTests()
        {
            // under Mono the test runner hands no .config to the settings: set them as the host's .config would
            DAL.DAL.Default["DatabaseName"] = "MYSQL";
            DAL.DAL.Default["ConnectionString"] = "Server=127.0.0.1;Database=framework;User ID=framework;Password=framework";
            db.open();
            // Dropping and recreating the table restarts AUTO_INCREMENT, so Pen, Ink and Pad get
            // IDs 1, 2 and 3, and the next insert gets 4, which later asserts rely on.
            db.ExecuteQuery("DROP TABLE IF EXISTS Item");
            db.ExecuteQuery("CREATE TABLE Item (ID INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Price DECIMAL(10,2))");
            // One price is above 3 (Ink at 4.00) and two are below (Pen at 1.50, Pad at 2.25),
            // which gives the filtered counts 1 and 2.
            db.ExecuteQuery("INSERT INTO Item (Name, Price) VALUES ('Pen', 1.50), ('Ink', 4.00), ('Pad', 2.25)");
        }

        public void Dispose()
        {
            db.close();
        }

        /// <summary>
        /// Builds an empty table with the same schema as Item, so fills have typed columns to load
        /// into. Each call returns a new table, so counts never include rows from an earlier fill.
        /// </summary>
        private static DataTable ItemTable()
        {
            DataTable table = new DataTable("Item");
            DataColumn id = table.Columns.Add("ID", typeof(int));
            id.AutoIncrement = true;
            table.Columns.Add("Name", typeof(string)).MaxLength = 50;
            table.Columns.Add("Price", typeof(decimal));
            table.PrimaryKey = new[] { id };
            return table;
        }

        [Fact]
        public void ReadsInEveryForm()
        {
            Assert.Equal(3, db.FillDataSet(ItemTable()));
            DataTable filtered = ItemTable();
            // The filter is a WHERE condition. Only Ink has a price above 3, so exactly one row is
            // loaded and it is Ink.
            Assert.Equal(1, db.FillDataSet(filtered, "Price > 3"));
            Assert.Equal("Ink", filtered.Rows[0]["Name"]);

            DataSet ds = new DataSet();
            // The DataSet overload takes a table name, and the rows land in a table of that name
            // inside the set.
            Assert.Equal(3, db.FillDataSet(ds, "Item"));
            Assert.Equal(3, ds.Tables["Item"].Rows.Count);
            DataSet dsFiltered = new DataSet();
            Assert.Equal(2, db.FillDataSet(dsFiltered, "Item", "Price < 3"));
            Assert.Equal(2, dsFiltered.Tables["Item"].Rows.Count);

            Assert.Equal(3, db.openTable("Item").Rows.Count);
            Assert.Equal("Pad", db.openQuery("SELECT Name FROM Item WHERE ID = 3").Rows[0][0]);
            // Convert.ToInt64 keeps the assert independent of which integer type the provider
            // boxes for count(*).
            Assert.Equal(3L, Convert.ToInt64(db.ExecuteScalar("SELECT count(*) FROM Item")));
            using (DbDataReader reader = db.openDataReader("SELECT Name FROM Item ORDER BY Name"))
            {
                Assert.True(reader.Read());
                // Sorted by name the order is Ink, Pad, Pen, so the first row read is Ink.
                Assert.Equal("Ink", reader.GetString(0));
            }

            // Once the connection is closed, a read is reported as baDALException. Dispose then
            // calls close a second time.
            db.close();
            Assert.Throws<baDALException>(() => db.ExecuteScalar("SELECT 1"));
        }

        [Fact]
        public void CommitKeepsTheRowAndRollbackDropsIt()
        {
            TransactionEventArgs reported = null;
            // The handler keeps only the latest event arguments, so each assert checks the most
            // recent commit or rollback.
            db.TransactionEvent += (source, e) => reported = e;

            db.BeginTransaction();
            db.ExecuteQuery("INSERT INTO Item (Name, Price) VALUES ('Clip', 0.10)");
            // The two arguments come back unchanged in the event as ApplicationID and
            // TableHoldingApplicationID.
            db.CommitTransaction(4, "Item");
            Assert.Equal(TransactionEventArgs.TransactionTypeName.Commited, reported.TransactionType);
            Assert.Equal(4, reported.ApplicationID);
            Assert.Equal("Item", reported.TableHoldingApplicationID);
            Assert.True(db.IsValueExistsInTable("Item", "Name", "Clip"));

            db.BeginTransaction();
            db.ExecuteQuery("INSERT INTO Item (Name, Price) VALUES ('Tape', 0.90)");
            // every read inside the transaction sees its uncommitted row
            Assert.Equal(5L, Convert.ToInt64(db.ExecuteScalar("SELECT count(*) FROM Item")));
            // Five rows here means the three seeded rows, Clip from the committed transaction, and
            // the uncommitted Tape.
            Assert.True(db.IsValueExistsInTable("Item", "Name", "Tape"));
            Assert.Equal(5, db.openQuery("SELECT * FROM Item").Rows.Count);
            Assert.Equal(5, db.openTable("Item").Rows.Count);
            Assert.Equal(5, db.FillDataSet(ItemTable()));
            Assert.Equal(1, db.FillDataSet(ItemTable(), "Name = 'Tape'"));
            Assert.Equal(5, db.FillDataSet(new DataSet(), "Item"));
            Assert.Equal(1, db.FillDataSet(new DataSet(), "Item", "Name = 'Tape'"));
            using (DbDataReader reader = db.openDataReader("SELECT Name FROM Item WHERE Name = 'Tape'"))
                Assert.True(reader.Read());
            // Rollback discards only Tape. Clip was committed earlier and stays.
            db.RollbackTransaction();
            Assert.Equal(TransactionEventArgs.TransactionTypeName.RolledBack, reported.TransactionType);
            Assert.False(db.IsValueExistsInTable("Item", "Name", "Tape"));
        }

        [Fact]
        public void TableModelWritesThroughAToken()
        {
            // The token takes its fields from ItemTable's columns and is addressed by column name.
            baToken token = new baToken(ItemTable());
            TableModel model = new TableModel(db, token);
            token["Name"].FieldValue = "Ruler";
            token["Price"].FieldValue = 3.75m;
            model.Insert(token);
            // Select returns the ID of the matching row. The seeded rows hold 1 to 3, so Ruler is
            // 4.
            int id = model.Select(token);
            Assert.Equal(4, id);
            // a later search on other fields
            token["Name"].FieldValue = null;
            // Price is still 3.75, and no seeded row has that price.
            Assert.Equal(4, model.Select(token));

            // With ID set, Update and Delete address row 4, and each returns 1 affected row.
            token["ID"].FieldValue = id;
            token["Name"].FieldValue = "Long ruler";
            Assert.Equal(1, model.Update(token));
            Assert.Equal("Long ruler", db.ExecuteScalar("SELECT Name FROM Item WHERE ID = 4"));

            Assert.Equal(1, model.Delete(token));
            Assert.False(db.IsValueExistsInTable("Item", "ID", id));
        }

        [Fact]
        public void TypeConvertorMapsColumnTypesToEachProvider()
        {
            Assert.Equal(MilDbType.NVarChar, DBTypeConvertor.GetMilDbType(typeof(string)));
            Assert.Equal(MilDbType.Int, DBTypeConvertor.GetMilDbType(typeof(int)));
            // A type with no dedicated mapping, such as TimeSpan, falls back to Variant.
            Assert.Equal(MilDbType.Variant, DBTypeConvertor.GetMilDbType(typeof(TimeSpan)));
            Assert.Equal(SqlDbType.NVarChar, DBTypeConvertor.MilDbType2SqlDbType(MilDbType.NVarChar));
            Assert.Equal(System.Data.OleDb.OleDbType.Integer, DBTypeConvertor.MilDbType2OleDbType(MilDbType.Int));
            // The same MilDbType maps to each provider's own enum: Int becomes Integer for OleDb
            // and Int32 for MySqlConnector.
            Assert.Equal(MySqlConnector.MySqlDbType.Int32, DBTypeConvertor.MilDbType2MySqlDbType(MilDbType.Int));
            Assert.Equal(MySqlConnector.MySqlDbType.Decimal, DBTypeConvertor.MilDbType2MySqlDbType(MilDbType.Decimal));
            Assert.Equal(MilDbType.Float, DBTypeConvertor.GetMilDbType(typeof(double)));
            Assert.Equal(System.Data.OleDb.OleDbType.Double, DBTypeConvertor.MilDbType2OleDbType(MilDbType.Float));
            Assert.Equal(System.Data.OleDb.OleDbType.SmallInt, DBTypeConvertor.MilDbType2OleDbType(MilDbType.SmallInt));
        }

        [Fact]
        public void MissingAccessFileIsReported()
        {
            // This overwrites the shared settings with an OLEDB source whose file does not exist.
            // The next test's constructor sets MYSQL again.
            DAL.DAL.Default["DatabaseName"] = "OLEDB";
            DAL.DAL.Default["ConnectionString"] = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=NoSuch.mdb";
            // The file error is wrapped as baDALException, with the FileNotFoundException kept as
            // its inner exception.
            baDALException e = Assert.Throws<baDALException>(() => DBObjectFactory.CreateDBConnection());
            Assert.IsType<System.IO.FileNotFoundException>(e.InnerException);
        }

        [Fact]
        public void BadQueryRaisesDALException()
        {
            baDALException e = Assert.Throws<baDALException>(() => db.openQuery("SELECT * FROM NoSuchTable"));
            // The message names the method that failed.
            Assert.Contains("openQuery", e.Message);
        }
    }
}
