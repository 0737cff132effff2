/*
 * Wraps one database connection and an optional current transaction, and runs SELECT, non-query,
 * scalar and reader commands built from strings through DBObjectFactory. open() creates and opens
 * the conn field, and close() releases it. Every query method hands conn to its command as it is,
 * so open() must run first. BeginTransaction stores a transaction in iDbTransaction, and later
 * commands enlist in it. The commit and rollback methods raise TransactionEvent before they finish
 * that transaction and then clear the field. Failures inside the try blocks are rethrown wrapped
 * in baDALException, together with the failing method's reflection info.
 */
using System;
using System.Data.Common;
using System.Data;
using Framework.Lib;
namespace Framework.DAL
{
    /// <summary>
    /// 	internal case class of DAL /"BaseClass"
    /// </summary>
    public class DBase
    {
        /// <summary>
        /// Created lazily by open() and set back to null by close(). The query methods never check
        /// it, so a call made before open() fails inside its try block.
        /// </summary>
        private DbConnection conn;

        /// <summary>
        /// Does no database work; a connection exists only after open() is called.
        /// </summary>
        public DBase()
        {//base classs
        }

        #region "my commit functionality"
        /// <summary>
        /// The transaction shared by every command this instance runs; null means commands run
        /// outside a transaction. BeginTransaction sets it, and a successful commit or rollback
        /// clears it, as does close().
        /// </summary>
        private IDbTransaction iDbTransaction = null;
        /// <summary>
        /// represents the event in transaction. interaction with if
        /// </summary>
        public delegate void TransactionEventHandler(Object source, TransactionEventArgs rea);
        /// <summary>
        /// Raised from the commit and rollback methods before Commit or Rollback is called, so
        /// handlers receive a transaction that is still live in the event args and can run further
        /// commands in it.
        /// </summary>
        public event Framework.DAL.DBase.TransactionEventHandler TransactionEvent;
        /// <param name="source">
        /// 	A <see cref="System.Object"/>
        /// </param>
        /// <param name="rea">
        /// 	A <see cref="Framework.DAL.TransactionEventArgs"/>
        /// </param>
        private void OnTransactionEvent(Object source, TransactionEventArgs rea)
        {
            try
            {
                // Nothing is reported when there are no subscribers, which also avoids invoking a
                // null delegate. Nothing is reported when no transaction is stored, so committing
                // without BeginTransaction skips the event and then fails on the null field.
                if ((this.TransactionEvent != null) && (this.iDbTransaction != null))
                {
                    //	reporting
                    // Invokes the delegates.
                    this.TransactionEvent(source, rea);
                }
            }
            catch (Exception e)
            {
                // A handler's exception is wrapped here and then wrapped again by the calling
                // commit or rollback method, so Commit or Rollback is never reached.
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        #endregion

        /// <summary>
        /// 	according to dbhost it makes the transaction
        /// </summary>
        /// <returns>
        /// 	instance of iDbTransaction
        /// </returns>
        public IDbTransaction BeginTransaction()
        {
            try
            {
                // Needs conn to be open. The new transaction replaces whatever was stored before.
                iDbTransaction = this.conn.BeginTransaction();
                return iDbTransaction;
            }
            catch (Exception e)
            {
                //	the exception resolver
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public void CommitTransaction()
        {
            try
            {
                // The event fires first; if a handler throws, the commit is skipped and
                // iDbTransaction stays set, so the caller can still roll back.
                OnTransactionEvent(this, new TransactionEventArgs(TransactionEventArgs.TransactionTypeName.Commited, iDbTransaction));
                this.iDbTransaction.Commit();
                // This line is reached only after Commit succeeds; if Commit throws, the field
                // keeps the transaction.
                this.iDbTransaction = null;
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Same sequence as the plain commit, but the event args also carry an ID and the name of
        /// the table that holds it, for listeners to use.
        /// </summary>
        public void CommitTransaction(object ID, string Table4ID)
        {
            try
            {
                OnTransactionEvent(this, new TransactionEventArgs(TransactionEventArgs.TransactionTypeName.Commited, ID, Table4ID, iDbTransaction));
                this.iDbTransaction.Commit();
                this.iDbTransaction = null;
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        /// <param name="ID">
        /// 	A <see cref="System.Object"/>
        /// </param>
        /// <param name="Table4ID">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="PropagateTo">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="CalledFrom">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="propagateMethodName">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="propagateMethodParams">
        /// 	A <see cref="System.Object[]"/>
        /// </param>
        public void CommitTransaction(object ID, string Table4ID, string PropagateTo, string CalledFrom, string propagateMethodName, Object[] propagateMethodParams)
        {//the params of the method that should be set
            try
            {
                // These propagation details are only passed to the event args; OnTransactionEvent
                // does nothing with them beyond invoking the handlers.
                OnTransactionEvent(this, new TransactionEventArgs(TransactionEventArgs.TransactionTypeName.Commited, ID, Table4ID, PropagateTo,CalledFrom, propagateMethodName, propagateMethodParams, iDbTransaction));
                this.iDbTransaction.Commit();
                this.iDbTransaction = null;
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public void RollbackTransaction()
        {
            try
            {
                // Listeners learn of the rollback, marked RolledBack, while the transaction can
                // still be used.
                OnTransactionEvent(this, new TransactionEventArgs(TransactionEventArgs.TransactionTypeName.RolledBack, iDbTransaction));
                this.iDbTransaction.Rollback();
                this.iDbTransaction = null;
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Builds a SELECT from the table's own TableName. For example, TableName "Orders" with
        /// filter "Id &gt; 5" gives "Select * from Orders where Id &gt; 5". The -1 start value is
        /// never returned: Fill either overwrites it or the method throws.
        /// </summary>
        public int FillDataSet(DataTable dataTable, string filter)
        {
            int ret = -1;	//	number of affected rows
            try
            {
                DbDataAdapter dapter = DBObjectFactory.CreateDBDataAdapter();
                string q;
                // A null, empty or whitespace-only filter means no where clause, so every row is
                // loaded.
                if ((filter != null) && (filter.Trim() != ""))
                    q = "Select * from " + dataTable.TableName + " where " + filter;
                else
                    q = "Select * from " + dataTable.TableName;
                dapter.SelectCommand = DBObjectFactory.CreateDBCommand(q, this.conn);
                // A null transaction casts to null, so the command simply runs outside a
                // transaction.
                dapter.SelectCommand.Transaction = (DbTransaction)iDbTransaction;
                // The adapter names its first result "Table"; this mapping sends those rows into
                // the table named after dataTable.
                dapter.TableMappings.Add("Table", dataTable.TableName);
                // Fill returns the number of rows it added or refreshed in dataTable.
                ret = dapter.Fill(dataTable);
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return ret;
        }

        /// <summary>
        /// Needs no table mapping, because Fill(DataTable) writes into the given table object
        /// directly.
        /// </summary>
        public int FillDataSet(DataTable dataTable)
        {
            int ret = -1;	//	number of affected rows
            try
            {
                DbDataAdapter dapter = DBObjectFactory.CreateDBDataAdapter();
                string q = "Select * from " + dataTable.TableName;
                dapter.SelectCommand = DBObjectFactory.CreateDBCommand(q, this.conn);
                dapter.SelectCommand.Transaction = (DbTransaction)iDbTransaction;
                ret = dapter.Fill(dataTable);
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return ret;
        }

        public int FillDataSet(DataSet ds, string tableName)
        {
            int ret = -1;	//	number of affected rows
            try
            {
                DbDataAdapter dapter = DBObjectFactory.CreateDBDataAdapter();
                string q = "Select * from " + tableName;
                dapter.SelectCommand = DBObjectFactory.CreateDBCommand(q, this.conn);
                dapter.SelectCommand.Transaction = (DbTransaction)iDbTransaction;
                // Fill with a table name puts the rows into the DataSet table of that name,
                // creating the table if it is missing.
                ret = dapter.Fill(ds, tableName);
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return ret;
        }

        public int FillDataSet(DataSet ds, string tableName, string filter)
        {
            int ret = -1;	//	number of affected rows
            try
            {
                DbDataAdapter dapter = DBObjectFactory.CreateDBDataAdapter();
                string q;
                if ((filter != null) && (filter.Trim() != ""))
                    q = "Select * from " + tableName + " where " + filter;
                else
                    q = "Select * from " + tableName;
                dapter.SelectCommand = DBObjectFactory.CreateDBCommand(q, conn);
                dapter.SelectCommand.Transaction = (DbTransaction)iDbTransaction;
                // The mapping redirects the adapter's default "Table" result to tableName, so
                // Fill(ds) below fills that table rather than one called "Table".
                dapter.TableMappings.Add("Table", tableName);
                ret = dapter.Fill(ds);
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return ret;
        }

        /// <summary>
        /// The adapter and command are created before the try block, so failures there reach the
        /// caller unwrapped.
        /// </summary>
        public DataTable openTable(string tableName)
        {
            DbDataAdapter dapter = DBObjectFactory.CreateDBDataAdapter();
            DataTable ret = null;
            string q = "Select * from " + tableName;
            dapter.SelectCommand = DBObjectFactory.CreateDBCommand(q, conn);
            dapter.SelectCommand.Transaction = (DbTransaction)iDbTransaction;
            DataSet cds = new DataSet("mydata");
            try
            {
                dapter.Fill(cds);
                // With no mapping, the adapter stores the result in a new table named "Table",
                // which is the first and only table in this fresh DataSet.
                ret = cds.Tables[0];
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return ret;
        }

        public DbDataAdapter CreateAdapter()
        {
            try
            {
                return DBObjectFactory.CreateDBDataAdapter();
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public DbCommand CreateCommand()
        {
            try
            {
                return DBObjectFactory.CreateDBCommand();
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public Object CreateParameter()
        {
            try
            {
                return DBObjectFactory.CreateDBParameter();
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }

        }

        /// <param name="parameterName">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="dbType">
        /// 	A <see cref="MilDbType"/>
        /// </param>
        /// <param name="size">
        /// 	A <see cref="System.Int32"/>
        /// </param>
        /// <param name="direction">
        /// 	A <see cref="System.Data.ParameterDirection"/>
        /// </param>
        /// <param name="precision">
        /// 	A <see cref="System.Byte"/>
        /// </param>
        /// <param name="scale">
        /// 	A <see cref="System.Byte"/>
        /// </param>
        /// <param name="sourceColumn">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="sourceVersion">
        /// 	A <see cref="System.Data.DataRowVersion"/>
        /// </param>
        /// <param name="sourceColumnNullMapping">
        /// 	A <see cref="System.Boolean"/>
        /// </param>
        /// <param name="value">
        /// 	A <see cref="System.Object"/>
        /// </param>
        /// <param name="xmlSchemaCollectionDatabase">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="xmlSchemaCollectionOwningSchema">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="xmlSchemaCollectionName">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <returns>
        /// 	A <see cref="System.Object"/>
        /// </returns>
        public Object CreateParameter(string parameterName, MilDbType dbType, int size, ParameterDirection direction, Byte precision, Byte scale,
            string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value, string xmlSchemaCollectionDatabase,
            string xmlSchemaCollectionOwningSchema, string xmlSchemaCollectionName)
        {
            try
            {
                return DBObjectFactory.CreateDBParameter(parameterName, dbType, size, direction, precision, scale, sourceColumn, sourceVersion,
                    sourceColumnNullMapping, value, xmlSchemaCollectionDatabase, xmlSchemaCollectionOwningSchema, xmlSchemaCollectionName);
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Runs any SELECT text as given and returns the first result table. A query that yields no
        /// result set leaves Tables empty, and the index then fails inside the try block.
        /// </summary>
        public DataTable openQuery(string query)
        {
            DbDataAdapter dapter = DBObjectFactory.CreateDBDataAdapter();
            DataSet cds = new DataSet();
            try
            {
                dapter.SelectCommand = DBObjectFactory.CreateDBCommand(query, conn);
                dapter.SelectCommand.Transaction = (DbTransaction)iDbTransaction;
                dapter.Fill(cds);
                return cds.Tables[0];
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <param name="query">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <returns>
        /// 	A <see cref="System.Boolean"/>
        /// </returns>
        public bool ExecuteQuery(string query)
        {
            try
            {
                DbCommand command = DBObjectFactory.CreateDBCommand(query, conn);
                // Unlike the other methods, this one assigns the transaction only when one is
                // stored.
                if (iDbTransaction != null)
                {
                    command.Transaction = (DbTransaction)iDbTransaction;
                }
                // Returns true only when at least one row was affected. An update matching no rows
                // gives 0 and so false, as does -1, which providers report for statements that
                // affect no rows.
                if (command.ExecuteNonQuery() > 0)
                    return true;
                return false;
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <param name="query">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <returns>
        /// 	A <see cref="System.Object"/>
        /// </returns>
        public object ExecuteScalar(string query)
        {
            try
            {
                DbCommand command = DBObjectFactory.CreateDBCommand(query, conn);
                command.Transaction = (DbTransaction)iDbTransaction;
                // Returns the first column of the first row, or null when the query returns no
                // rows.
                return command.ExecuteScalar();
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <param name="query">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <returns>
        /// 	A <see cref="DbDataReader"/>
        /// </returns>
        public DbDataReader openDataReader(string query)
        {
            try
            {
                DbCommand command = DBObjectFactory.CreateDBCommand(query, conn);
                command.Transaction = (DbTransaction)iDbTransaction;
                // The reader is returned open; the caller owns it and must close it, while the
                // connection stays busy until then.
                return command.ExecuteReader();
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// makes the connection
        /// </summary>
        public void open()
        {
            try
            {
                // Created only once per open/close cycle; a later open() reuses the same object.
                if (conn == null)
                {
                    conn = DBObjectFactory.CreateDBConnection();
                }
                // Calls Open only from the Closed state; any other state is left as it is.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// closes the connection between DBase and DB		
        /// </summary>
        public void close()
        {
            try
            {
                // Does nothing unless the connection exists and is Open.
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        // The stored transaction is dropped without a commit or rollback, and
                        // TransactionEvent is not raised.
                        iDbTransaction = null;
                        conn.Close();
                        // Setting conn to null makes the next open() obtain a new connection from
                        // the factory.
                        conn = null;
                    }
                }
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// creates a new connection through DBObjectFactory
        /// </summary>
        public DbConnection Connection
        {
            get
            {		//new connection of the DB
                try
                {
                    // Returns whatever the factory creates, not the conn field managed by open()
                    // and close(), so it does not share iDbTransaction.
                    return DBObjectFactory.CreateDBConnection();
                }
                catch (Exception e)
                {
                    throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }
        /// <summary>
        /// reports all DBObjectFactory's DatabaseName property
        /// </summary>
        public string DatabaseName
        {
            get
            {
                try
                {
                    // Reads the factory's static DatabaseName, so the value does not depend on
                    // this instance or its connection.
                    return DBObjectFactory.DatabaseName;
                }
                catch (Exception e)
                {
                    throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }
        /// <summary>
        /// 	reports all DBObjectFactory's DBBHostName property
        /// </summary>
        public string DBHostName
        {
            get
            {
                try
                {
                    return DBObjectFactory.DBHostName;
                }
                catch (Exception e)
                {
                    throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }
        /// <param name="TblName">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="ColName">
        /// 	A <see cref="System.String"/>
        /// </param>
        /// <param name="Val">
        /// 	A <see cref="System.Object"/>
        /// </param>
        public bool IsValueExistsInTable(string TblName, string ColName, Object Val)
        {
            try
            {
                DbCommand cmd = DBObjectFactory.CreateDBCommand();
                cmd.Connection = conn;
                cmd.Transaction = (DbTransaction)iDbTransaction;
                // The table and column names are pasted into the SQL text; only the searched value
                // is bound as a parameter. For example, ("Users", "Name", x) gives "Select
                // count(*) from Users where Name = @Val".
                cmd.CommandText = "Select count(*) from " + TblName + " where " + ColName + " = @Val";
                DbParameter param = DBObjectFactory.CreateDBParameter();
                param.ParameterName = "@Val";
                param.Value = Val;
                cmd.Parameters.Add(param);
                // The count is converted to int, so any match, for example a count of 3, returns
                // true and a count of 0 returns false.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                throw new baDALException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }


        }
    }

}
