/*
 * Turns a field token's table metadata into parameterized INSERT, UPDATE, DELETE and SELECT
 * commands and runs them over a connection supplied by a database object. TableModel builds each
 * command lazily on first use from the token given at construction and caches it in its own
 * adapter. On each call it copies field values from the token argument into the named parameters.
 * Each data method opens the connection if needed and closes it again only if it was closed
 * beforehand. DBTypeConvertor maps CLR column types to MilDbType and from there to SqlClient,
 * OleDb or MySQL types. DBObjectFactory creates connections, adapters, commands and parameters for
 * the provider named by DAL.Default.DatabaseName.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using Framework.baInterfaces;
using Framework.Lib;
using System.Reflection;
using MySqlConnector;

namespace Framework.DAL
{
    /// <summary>
    /// Represent the DataAdapter for a database-table
    /// </summary>
    public class TableModel
    {
        #region Private Attributes

        /// <summary>
        /// Each adapter stays null until its private getter first touches it. Once built, only its
        /// one matching command is set, and it is reused on later calls with the same SQL text,
        /// except that Select rebuilds its adapter every time.
        /// </summary>
        protected DbDataAdapter _insertadapter;
        protected DbDataAdapter _updateadapter;
        protected DbDataAdapter _deleteadapter;
        protected DbDataAdapter _selectadapter;
        /// <summary>
        /// Supplies the adapter, command and parameter objects, and the Connection that each
        /// command is bound to when it is built.
        /// </summary>
        protected DBase database;
        /// <summary>
        /// Token captured at construction. Its Fields, TableName, AutoField and PrimaryKeys decide
        /// the SQL text and parameter list of every command, while tokens passed to the data
        /// methods supply values.
        /// </summary>
        protected baToken theFields;

        #endregion

        /// <summary>
        /// Exposes the construction-time token, the one that shapes the generated SQL, not a token
        /// later passed to Insert, Update, Delete or Select.
        /// </summary>
        public baToken Token { get { return theFields; } }

        #region Constructor and the Initialize Methods

        /// <summary>
        /// Represent the table, Initialize fields
        /// </summary>
        /// <param name="database"></param>
        /// <param name="theFields"></param>
        public TableModel(DBase database, baToken theFields)
        {
            // Nothing is validated or built here. An empty token or a missing AutoField only
            // surfaces when a data method first builds its command.
            this.database = database;
            this.theFields = theFields;
        }

        /// <summary>
        /// Private contructor to avoid TableModel instantiation without TokenField Name
        /// </summary>
        private TableModel() { }

        #endregion

        #region Methods for Datbase Interaction

        /// <summary>
        /// Initialize properties for Insert DataAdapter 
        /// </summary>
        private void InitInsertAdapter()
        {
            // Three passes over Fields apply the same IsAuto filter, so the column list, the @
            // placeholders and the parameter collection line up in the same order with the same
            // names.
            try
            {
                //***********************************************************************
                //Initialize InsertCommand for DataAdapter
                if (theFields.Count > 0)
                {
                    // The adapter only holds InsertCommand. Insert executes that command directly
                    // and does not call the adapter's Update method.
                    this._insertadapter = database.CreateAdapter();
                    _insertadapter.InsertCommand = database.CreateCommand();
                    _insertadapter.InsertCommand.Connection = database.Connection;

                    //***********************************************************************
                    //[CommandText]

                    //Initialize SQL Insert statement.                    
                    string sql = "INSERT INTO [" + theFields.TableName + "] (";

                    //generate field to insert
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        // Auto fields are left out because the database generates their values.
                        // For fields Id (auto), Name and Age the text so far is "INSERT INTO [T]
                        // ([Name], [Age], ".
                        if (!pair.Value.IsAuto)
                        { sql = sql + "[" + pair.Key + "], "; }
                    }
                    // Remove(Length - 2) strips the trailing ", " before the column list is
                    // closed, giving "INSERT INTO [T] ([Name], [Age]) VALUES (".
                    sql = sql.Remove(sql.Length - 2) + ") VALUES (";
                    //generate sql's insert commands
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        // Placeholders are the field keys prefixed with @, matching the parameter
                        // names added below. The example ends as "... VALUES (@Name, @Age)" once
                        // the last separator is removed.
                        if (!pair.Value.IsAuto)
                        { sql = sql + "@" + pair.Key + ", "; }
                    }
                    //Remove last ", "
                    sql = sql.Remove(sql.Length - 2) + ")";
                    // Square brackets quote table and column names in SQL Server and Access
                    // syntax, which lets names contain spaces or reserved words.
                    _insertadapter.InsertCommand.CommandText = sql;
                    _insertadapter.InsertCommand.CommandType = CommandType.Text;

                    //***********************************************************************
                    //[Command.Parameters]
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        if (!pair.Value.IsAuto)
                        {
                            // Each parameter takes its provider type from the column's CLR
                            // DataType through GetMilDbType. Its size comes from Column.MaxLength
                            // (Update and Select use the field's Size instead), its precision from
                            // the field, scale is 0 and the key serves as source column.
                            _insertadapter.InsertCommand.Parameters.Add(
                                database.CreateParameter(
                                "@" + pair.Key,
                                DBTypeConvertor.GetMilDbType(pair.Value.Column.DataType),
                                pair.Value.Column.MaxLength,
                                ParameterDirection.Input,
                                pair.Value.Precision,
                                0,
                                pair.Key,
                                DataRowVersion.Current, false, null, "", "", ""));
                        }
                    }
                }
                else
                { throw new baDALException(new Exception("There is no table field identified"), MethodBase.GetCurrentMethod()); }

            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Get DataAdapter Insert command
        /// </summary>
        private DbDataAdapter InsertAdapter
        {
            // Lazy getter: the first access builds the insert command. Errors from
            // InitInsertAdapter are already wrapped in baDALException and are wrapped once more
            // here with this getter's method info.
            get
            {
                try
                {
                    if (_insertadapter == null)
                    { InitInsertAdapter(); }
                    return _insertadapter;
                }
                catch (Exception ex)
                { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            }
        }

        /// <summary>
        /// Insert into the database
        /// </summary>
        /// <param name="theFields"></param>
        public int Insert(baToken theFields)
        {
            //Set Insert parameter values
            foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
            {
                // Only non-auto fields have parameters, so auto fields are skipped. Values are
                // looked up by name among parameters built from the constructor's token, so each
                // non-auto key in the argument needs a parameter of the same name.
                if (!pair.Value.IsAuto) //DBNull.Value if it's a not an autofield
                {
                    if (pair.Key == null)
                    { InsertAdapter.InsertCommand.Parameters["@" + pair.Key].Value = DBNull.Value; }
                    else
                    {
                        // A null FieldValue is sent as DBNull.Value, because ADO.NET treats a null
                        // parameter Value as not supplied rather than as SQL NULL.
                        if (pair.Value.FieldValue == null)
                        { InsertAdapter.InsertCommand.Parameters["@" + pair.Key].Value = DBNull.Value; }
                        else
                        { InsertAdapter.InsertCommand.Parameters["@" + pair.Key].Value = pair.Value.FieldValue; }
                    }
                }
            }


            // The prior state is saved so the finally block closes the connection only when this
            // call opened it. A connection the caller already had open stays open.
            ConnectionState cs = InsertAdapter.InsertCommand.Connection.State;
            // ConnectionState is a flags enum, so Open is tested with a bitwise AND rather than
            // with equality.
            if ((InsertAdapter.InsertCommand.Connection.State & ConnectionState.Open) != ConnectionState.Open)
            { InsertAdapter.InsertCommand.Connection.Open(); }

            try
            {
                // The ExecuteScalar result is discarded, and the method reports 0 on success
                // rather than a row count or a generated key.
                InsertAdapter.InsertCommand.ExecuteScalar();
                return 0;
            }
            catch (Exception ex)
            { throw ex; }
            finally
            { if (cs == ConnectionState.Closed) { InsertAdapter.InsertCommand.Connection.Close(); } }
        }

        /// <summary>
        /// Initialize properties for Update DataAdapter 
        /// </summary>
        private void InitUpdateAdapter()
        {
            // Builds UPDATE text that sets every non-auto column and picks the row by the auto
            // field's column, so the constructor token needs a non-null AutoField.
            try
            {
                //***********************************************************************
                //Initialize UpdateCommand for DataAdapter
                if (theFields.Count > 0)
                {
                    this._updateadapter = database.CreateAdapter();
                    _updateadapter.UpdateCommand = database.CreateCommand();
                    _updateadapter.UpdateCommand.Connection = database.Connection;

                    //***********************************************************************
                    //[CommandText]

                    //Initialize SQL Update statement.                    

                    string sql = "UPDATE [" + theFields.TableName + "] SET ";
                    //generate field to Update                              
                    
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        // Each non-auto field adds "[Key]= @Key, ". With Id (auto), Name and Age
                        // this yields "UPDATE [T] SET [Name]= @Name, [Age]= @Age, ".
                        if (!pair.Value.IsAuto)
                        { sql = sql + "[" + pair.Key + "]= @" + pair.Key + ", "; }
                    }
                    // After the final ", " is trimmed, the key filter is appended, giving "UPDATE
                    // [T] SET [Name]= @Name, [Age]= @Age WHERE ([Id] = @Id)". Here the parameter
                    // name comes from the column name, not from the dictionary key.
                    sql = sql.Remove(sql.Length - 2) + " WHERE ([" + theFields.AutoField.Column.ColumnName + "] = @" + theFields.AutoField.Column.ColumnName + ")";
                    _updateadapter.UpdateCommand.CommandText = sql;
                    _updateadapter.UpdateCommand.CommandType = CommandType.Text;

                    //***********************************************************************
                    //[Command.Parameters]
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        if (!pair.Value.IsAuto)
                        {
                            // Uses the same parameter recipe as the insert command, except that
                            // the size comes from the field's Size rather than Column.MaxLength.
                            _updateadapter.UpdateCommand.Parameters.Add(
                                database.CreateParameter(
                                "@" + pair.Key,
                                DBTypeConvertor.GetMilDbType(pair.Value.Column.DataType),
                                pair.Value.Size,
                                ParameterDirection.Input,
                                pair.Value.Precision,
                                0,
                                pair.Key,
                                DataRowVersion.Current, false, null, "", "", ""));
                        }
                    }

                    // The key parameter is added last and is always typed as Decimal with a fixed
                    // size and precision, whatever the auto column's actual DataType is.
                    _updateadapter.UpdateCommand.Parameters.Add(
                        database.CreateParameter(
                        "@" + theFields.AutoField.Column.ColumnName,
                        MilDbType.Decimal,
                        9,
                        ParameterDirection.Input,
                        18,
                        0,
                        theFields.AutoField.Column.ColumnName,
                        DataRowVersion.Current, false, null, "", "", ""));
                }
                else
                { throw new baDALException(new Exception("There is no table field identified"), MethodBase.GetCurrentMethod()); }
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Get DataAdapter Update command
        /// </summary>
        private DbDataAdapter UpdateAdapter
        {
            // Lazily builds and caches the update command on first use and wraps any failure in
            // baDALException.
            get
            {
                try
                {
                    if (_updateadapter == null)
                    { InitUpdateAdapter(); }
                    return _updateadapter;
                }
                catch (Exception ex)
                { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            }
        }

        /// <summary>
        /// Update the database
        /// </summary>
        /// <param name="theFields"></param>
        public int Update(baToken theFields)
        {
            //Set update parameter values
            foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
            {
                // Unlike Insert, this loop does not skip the auto field, so its value lands in the
                // WHERE parameter when the field's dictionary key equals its column name. Every
                // key in the argument must name an existing parameter.
                if (pair.Key == null)
                { UpdateAdapter.UpdateCommand.Parameters["@" + pair.Key].Value = DBNull.Value; }
                else
                {
                    if (pair.Value.FieldValue == null)
                    { UpdateAdapter.UpdateCommand.Parameters["@" + pair.Key].Value = DBNull.Value; }
                    else
                    { UpdateAdapter.UpdateCommand.Parameters["@" + pair.Key].Value = pair.Value.FieldValue; }
                }
            }

            // Connection handling mirrors Insert: open if needed, then close afterwards only if it
            // was closed on entry.
            ConnectionState cs = UpdateAdapter.UpdateCommand.Connection.State;
            if ((UpdateAdapter.UpdateCommand.Connection.State & ConnectionState.Open) != ConnectionState.Open)
            { UpdateAdapter.UpdateCommand.Connection.Open(); }

            try
            {
                // Returns the number of rows affected, so 0 means no row carried the given auto
                // key.
                return UpdateAdapter.UpdateCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            finally
            { if (cs == ConnectionState.Closed) { UpdateAdapter.UpdateCommand.Connection.Close(); } }
        }

        /// <summary>
        /// Initialize properties for Delete DataAdapter 
        /// </summary>
        private void InitDeleteAdapter()
        {
            // Builds a DELETE that matches only the auto field's column, while the parameter
            // collection is filled from PrimaryKeys.
            try
            {
                //***********************************************************************
                //Initialize DeleteCommand for DataAdapter
                if (theFields.Count > 0)
                {
                    this._deleteadapter = database.CreateAdapter();
                    _deleteadapter.DeleteCommand = database.CreateCommand();
                    _deleteadapter.DeleteCommand.Connection = database.Connection;

                    //***********************************************************************
                    //[CommandText]

                    //Initialize SQL Delete statement.                    
                    string sql = "DELETE FROM [" + theFields.TableName + "] WHERE ([" + theFields.AutoField.Column.ColumnName + "] = @" +theFields.AutoField.Column.ColumnName+ ");";
                    // For auto column Id and table T the text is "DELETE FROM [T] WHERE ([Id] =
                    // @Id);".
                    _deleteadapter.DeleteCommand.CommandText = sql;
                    _deleteadapter.DeleteCommand.CommandType = CommandType.Text;

                    //***********************************************************************
                    //[Command.Parameters]
                    foreach (baToken.baField fld in theFields.PrimaryKeys)
                    {
                        // These parameters are named after column names rather than dictionary
                        // keys. Delete later looks one up by the auto column's name, so
                        // PrimaryKeys must include a field with that column name.
                        _deleteadapter.DeleteCommand.Parameters.Add(
                           database.CreateParameter(
                           "@" + fld.Column.ColumnName,
                           DBTypeConvertor.GetMilDbType(fld.Column.DataType),
                           fld.Column.MaxLength,
                           ParameterDirection.Input,
                           fld.Precision,
                           0,
                           fld.Column.ColumnName,
                           DataRowVersion.Current, false, null, "", "", ""));
                    }
                }
                else
                { throw new baDALException(new Exception("There is no table field identified"), MethodBase.GetCurrentMethod()); }
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Get DataAdapter Delete command
        /// </summary>
        private DbDataAdapter DeleteAdapter
        {
            // Lazily builds and caches the delete command, wrapping build failures in
            // baDALException.
            get
            {
                try
                {
                    if (_deleteadapter == null)
                    { InitDeleteAdapter(); }
                    return _deleteadapter;
                }
                catch (Exception ex)
                { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            }
        }

        /// <summary>
        /// Delete from the database
        /// </summary>
        /// <param name="theFields"></param>
        public int Delete(baToken theFields)
        {
            // Only the auto field's value is needed. It is read from the argument through the
            // token's indexer, with the auto column name as key.
            DeleteAdapter.DeleteCommand.Parameters["@" + theFields.AutoField.Column.ColumnName].Value = theFields[theFields.AutoField.Column.ColumnName].FieldValue;

            // The saved state lets the finally block restore a closed connection. Exceptions here
            // are not wrapped in baDALException, unlike in Update and Select.
            ConnectionState cs = DeleteAdapter.DeleteCommand.Connection.State;
            if ((DeleteAdapter.DeleteCommand.Connection.State & ConnectionState.Open) != ConnectionState.Open)
            { DeleteAdapter.DeleteCommand.Connection.Open(); }
            try
            {
                // Returns the number of rows deleted, which is 0 when no row had that key.
                return DeleteAdapter.DeleteCommand.ExecuteNonQuery();
            }
            finally
            { if (cs == ConnectionState.Closed) { DeleteAdapter.DeleteCommand.Connection.Close(); } }
        }

        /// <summary>
        /// Initialize properties for Select DataAdapter 
        /// </summary>
        private void InitSelectAdapter()
        {
            // The WHERE clause comes from the non-auto fields of the construction-time token whose
            // FieldValue is non-null at build time, so the filter's shape depends on which values
            // that token currently holds.
            try
            {
                //***********************************************************************
                //Initialize SelectCommand for DataAdapter
                if (theFields.Count > 0)
                {
                    this._selectadapter = database.CreateAdapter();
                    _selectadapter.SelectCommand = database.CreateCommand();
                    _selectadapter.SelectCommand.Connection = database.Connection;

                    //***********************************************************************
                    //[CommandText]

                    //Initialize SQL Select statement.                    
                    string sql = "SELECT " + theFields.AutoField.Column.ColumnName + " FROM [" + theFields.TableName + "] WHERE ";

                    //generate fields to filter on
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        // Each qualifying field adds "[Key]= @Key and ". With Name set and Age
                        // null, only "[Name]= @Name and " is added.
                        if (!pair.Value.IsAuto && pair.Value.FieldValue != null)
                        { sql = sql + "[" + pair.Key + "]= @" + pair.Key + " and "; }
                    }

                    //Remove last " and "
                    _selectadapter.SelectCommand.CommandText = sql.Remove(sql.Length - 5);
                    // The Remove(Length - 5) above trims the trailing " and ", giving "SELECT Id
                    // FROM [T] WHERE [Name]= @Name".
                    _selectadapter.SelectCommand.CommandType = CommandType.Text;

                   
                    //***********************************************************************
                    //[Command.Parameters]
                    foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
                    {
                        // Parameters are created for every non-auto field, including fields left
                        // out of the WHERE clause, so Select can assign values to all of them by
                        // name.
                        if (!pair.Value.IsAuto)
                        {
                            _selectadapter.SelectCommand.Parameters.Add(
                                database.CreateParameter(
                                "@" + pair.Key,
                                DBTypeConvertor.GetMilDbType(pair.Value.Column.DataType),
                                pair.Value.Size,
                                ParameterDirection.Input,
                                pair.Value.Precision,
                                0,
                                pair.Key,
                                DataRowVersion.Current, false, null, "", "", ""));
                        }
                    }
                }
                else
                { throw new baDALException(new Exception("There is no table field identified"), MethodBase.GetCurrentMethod()); }

            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Get DataAdapter Select command
        /// </summary>
        private DbDataAdapter SelectAdapter
        {
            // Returns the cached select adapter and builds it if absent. Select also rebuilds it
            // explicitly before each use.
            get
            {
                try
                {
                    if (_selectadapter == null)
                    { InitSelectAdapter(); }
                    return _selectadapter;
                }
                catch (Exception ex)
                { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            }
        }

        /// <summary>
        /// Get row from the database based on field values
        /// </summary>
        /// <param name="theFields"></param>
        public int Select(baToken theFields)
        {
            //Filter on the fields filled now
            InitSelectAdapter();
            //Set Select parameter values
            foreach (KeyValuePair<string, baToken.baField> pair in theFields.Fields)
            {
                // The adapter was rebuilt just above from the construction-time token, so the
                // filter reflects that token's current non-null values. The values assigned here
                // come from the argument token.
                if (!pair.Value.IsAuto) //DBNull.Value if it's a not an autofield
                {
                    if (pair.Key == null)
                    { SelectAdapter.SelectCommand.Parameters["@" + pair.Key].Value = DBNull.Value; }
                    else
                    {
                        if (pair.Value.FieldValue == null)
                        { SelectAdapter.SelectCommand.Parameters["@" + pair.Key].Value = DBNull.Value; }
                        else
                        { SelectAdapter.SelectCommand.Parameters["@" + pair.Key].Value = pair.Value.FieldValue; }
                    }
                }
            }

            // Follows the same rule as the other data methods: open the connection if it is
            // closed, and close it only if it was opened here.
            ConnectionState cs = SelectAdapter.SelectCommand.Connection.State;
            if ((SelectAdapter.SelectCommand.Connection.State & ConnectionState.Open) != ConnectionState.Open)
            { SelectAdapter.SelectCommand.Connection.Open(); }
            try
            {
                // The only selected column is the auto field, so the result is the first matching
                // row's key. ExecuteScalar returns null when no row matches.
                object o = SelectAdapter.SelectCommand.ExecuteScalar();
                // -1 signals that no row matched the filter.
                if (o == null) { return -1; }

                // Convert.ToInt32 accepts the numeric types providers return for keys, so a
                // decimal 42 becomes 42. A value outside the Int32 range throws, and the catch
                // wraps it.
                return Convert.ToInt32(o);
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            finally
            { if (cs == ConnectionState.Closed) { SelectAdapter.SelectCommand.Connection.Close(); } }
        }

        #endregion
    }

    /// <summary>
    /// DB column-type & ADO.NET SqlClient type converter
    /// </summary>
    public class DBTypeConvertor
    {
        /// <summary>
        /// Get the equivalent borland-milDbType for .NET column type
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        public static MilDbType GetMilDbType(Type typ)
        {
            // Types are compared exactly, so Nullable<int>, byte[] or any unlisted type falls
            // through to Variant, just as Object does. For example, typeof(double) gives Float and
            // typeof(float) gives Real.
            if (typ == typeof(decimal))
            { return MilDbType.Decimal; }
            else if (typ == typeof(string))
            { return MilDbType.NVarChar; }            
            else if (typ == typeof(Int64))
            { return MilDbType.BigInt; }
            else if (typ == typeof(Boolean))
            { return MilDbType.Bit; }
            else if (typ == typeof(DateTime))
            { return MilDbType.DateTime; }
            else if (typ == typeof(Int32))
            { return MilDbType.Int; }
            else if (typ == typeof(float))
            { return MilDbType.Real; }
            else if (typ == typeof(double))
            { return MilDbType.Float; }
            else if (typ == typeof(Int16))
            { return MilDbType.SmallInt; }
            else if (typ == typeof(byte))
            { return MilDbType.TinyInt; }
            else if (typ == typeof(Guid))
            { return MilDbType.UniqueIdentifier; }
            else if (typ == typeof(Object))
            { return MilDbType.Variant; }
            else
            { return MilDbType.Variant; }
        }

        /// <summary>
        /// Get the equivalent Sql-DbType for Borland-MilDbType
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        public static SqlDbType MilDbType2SqlDbType(MilDbType typ)
        {
            // Every listed value maps to the SqlDbType of the same name, and anything unlisted
            // returns Variant.
            switch (typ)
            {
                case MilDbType.BigInt:
                    return SqlDbType.BigInt;
                case MilDbType.Binary:
                    return SqlDbType.Binary;
                case MilDbType.Bit:
                    return SqlDbType.Bit;
                case MilDbType.Char:
                    return SqlDbType.Char;
                case MilDbType.DateTime:
                    return SqlDbType.DateTime;
                case MilDbType.Decimal:
                    return SqlDbType.Decimal;
                case MilDbType.Float:
                    return SqlDbType.Float;
                case MilDbType.Image:
                    return SqlDbType.Image;
                case MilDbType.Int:
                    return SqlDbType.Int;
                case MilDbType.Money:
                    return SqlDbType.Money;
                case MilDbType.NChar:
                    return SqlDbType.NChar;
                case MilDbType.NText:
                    return SqlDbType.NText;
                case MilDbType.NVarChar:
                    return SqlDbType.NVarChar;
                case MilDbType.Real:
                    return SqlDbType.Real;
                case MilDbType.UniqueIdentifier:
                    return SqlDbType.UniqueIdentifier;
                case MilDbType.SmallDateTime:
                    return SqlDbType.SmallDateTime;
                case MilDbType.SmallInt:
                    return SqlDbType.SmallInt;
                case MilDbType.SmallMoney:
                    return SqlDbType.SmallMoney;
                case MilDbType.Text:
                    return SqlDbType.Text;
                case MilDbType.Timestamp:
                    return SqlDbType.Timestamp;
                case MilDbType.TinyInt:
                    return SqlDbType.TinyInt;
                case MilDbType.VarBinary:
                    return SqlDbType.VarBinary;
                case MilDbType.VarChar:
                    return SqlDbType.VarChar;
                case MilDbType.Variant:
                    return SqlDbType.Variant;
                case MilDbType.Xml:
                    return SqlDbType.Xml;
                case MilDbType.Udt:
                    return SqlDbType.Udt;
                default:
                    return SqlDbType.Variant;
}
        }

        /// <summary>
        /// Get the equivalent OLeDb-DbType for Borland-MilDbType
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        public static System.Data.OleDb.OleDbType MilDbType2OleDbType(MilDbType typ)
        {
            // OleDb gets no same-named match for several values: Image, Xml, Udt and unlisted
            // values become Variant, UniqueIdentifier becomes VarWChar, and DateTime and Timestamp
            // both become DBTimeStamp.
            switch (typ)
            {
                case MilDbType.BigInt:
                    return System.Data.OleDb.OleDbType.BigInt;
                case MilDbType.Binary:
                    return System.Data.OleDb.OleDbType.Binary;
                case MilDbType.Bit:
                    return System.Data.OleDb.OleDbType.Boolean;
                case MilDbType.Char:
                    return System.Data.OleDb.OleDbType.Char;
                case MilDbType.DateTime:
                    return System.Data.OleDb.OleDbType.DBTimeStamp;
                case MilDbType.Decimal:
                    return System.Data.OleDb.OleDbType.Decimal;
                case MilDbType.Float:
                    return System.Data.OleDb.OleDbType.Double;
                case MilDbType.Image:
                    return System.Data.OleDb.OleDbType.Variant;
                case MilDbType.Int:
                    return System.Data.OleDb.OleDbType.Integer;
                case MilDbType.Money:
                    return System.Data.OleDb.OleDbType.Currency;
                case MilDbType.NChar:
                    // NChar maps to LongVarChar here, while NText and NVarChar both map to
                    // LongVarWChar.
                    return System.Data.OleDb.OleDbType.LongVarChar;
                case MilDbType.NText:
                    return System.Data.OleDb.OleDbType.LongVarWChar;
                case MilDbType.NVarChar:
                    return System.Data.OleDb.OleDbType.LongVarWChar;
                case MilDbType.Real:
                    return System.Data.OleDb.OleDbType.Single;
                case MilDbType.UniqueIdentifier:
                    return System.Data.OleDb.OleDbType.VarWChar;
                case MilDbType.SmallDateTime:
                    return System.Data.OleDb.OleDbType.Date;
                case MilDbType.SmallInt:
                    return System.Data.OleDb.OleDbType.SmallInt;
                case MilDbType.SmallMoney:
                    return System.Data.OleDb.OleDbType.Currency;
                case MilDbType.Text:
                    return System.Data.OleDb.OleDbType.VarChar;
                case MilDbType.Timestamp:
                    return System.Data.OleDb.OleDbType.DBTimeStamp;
                case MilDbType.TinyInt:
                    // TinyInt is widened to Integer for OleDb.
                    return System.Data.OleDb.OleDbType.Integer;
                case MilDbType.VarBinary:
                    return System.Data.OleDb.OleDbType.LongVarBinary;
                case MilDbType.VarChar:
                    return System.Data.OleDb.OleDbType.VarChar;
                case MilDbType.Variant:
                    return System.Data.OleDb.OleDbType.Variant;
                case MilDbType.Xml:
                    return System.Data.OleDb.OleDbType.Variant;
                case MilDbType.Udt:
                    return System.Data.OleDb.OleDbType.Variant;
                default:
                    return System.Data.OleDb.OleDbType.Variant;
            }
        }

        /// <summary>
        /// Get the equivalent MySql-DbType for Borland-MilDbType
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        public static MySqlDbType MilDbType2MySqlDbType(MilDbType typ)
        {
            // In the MySQL mapping, Money and SmallMoney become Decimal, NText and Xml become
            // LongText, Udt becomes Blob, and Variant and unlisted values fall back to VarChar.
            switch (typ)
            {
                case MilDbType.BigInt:
                    return MySqlDbType.Int64;
                case MilDbType.Binary:
                    return MySqlDbType.Binary;
                case MilDbType.Bit:
                    return MySqlDbType.Bool;
                case MilDbType.Char:
                    return MySqlDbType.String;
                case MilDbType.DateTime:
                    return MySqlDbType.DateTime;
                case MilDbType.Decimal:
                    return MySqlDbType.Decimal;
                case MilDbType.Float:
                    return MySqlDbType.Double;
                case MilDbType.Image:
                    return MySqlDbType.LongBlob;
                case MilDbType.Int:
                    return MySqlDbType.Int32;
                case MilDbType.Money:
                    return MySqlDbType.Decimal;
                case MilDbType.NChar:
                    return MySqlDbType.String;
                case MilDbType.NText:
                    return MySqlDbType.LongText;
                case MilDbType.NVarChar:
                    return MySqlDbType.VarChar;
                case MilDbType.Real:
                    return MySqlDbType.Float;
                case MilDbType.UniqueIdentifier:
                    return MySqlDbType.Guid;
                case MilDbType.SmallDateTime:
                    return MySqlDbType.DateTime;
                case MilDbType.SmallInt:
                    return MySqlDbType.Int16;
                case MilDbType.SmallMoney:
                    return MySqlDbType.Decimal;
                case MilDbType.Text:
                    return MySqlDbType.Text;
                case MilDbType.Timestamp:
                    return MySqlDbType.Timestamp;
                case MilDbType.TinyInt:
                    // TinyInt maps to UByte, the unsigned byte type, matching the CLR byte that
                    // GetMilDbType sends to TinyInt.
                    return MySqlDbType.UByte;
                case MilDbType.VarBinary:
                    return MySqlDbType.VarBinary;
                case MilDbType.VarChar:
                    return MySqlDbType.VarChar;
                case MilDbType.Variant:
                    return MySqlDbType.VarChar;
                case MilDbType.Xml:
                    return MySqlDbType.LongText;
                case MilDbType.Udt:
                    return MySqlDbType.Blob;
                default:
                    return MySqlDbType.VarChar;
            }
        }
    }

    /// <summary>
    /// Creates provider-specific ADO.NET objects and chooses the provider on every call by reading
    /// DAL.Default.DatabaseName.
    /// </summary>
    public class DBObjectFactory
    {
        public DBObjectFactory() { }

        //MSSQL,OLEDB,MYSQL
        public static DbConnection CreateDBConnection()
        {
            // Any DatabaseName other than the three cases leaves connection null, so null is
            // returned.
            try
            {
                DbConnection connection = null;
                switch (DAL.Default.DatabaseName)
                {
                    case "MSSQL":
                        connection = new SqlConnection(DAL.Default.ConnectionString);
                        break;
                    case "MYSQL":
                        connection = new MySqlConnection(DAL.Default.ConnectionString);
                        break;
                    case "OLEDB":
                        // For the MS Access host, the database file named in the connection string
                        // is located by walking up from the application's base directory.
                        if (DAL.Default.DBHostName == "MS Access") // Test the first db (catalist.mdb)
                        {
                            // Get connectionstring file info (Data Source=AutoIDSystem.mdb)
                            string base_dir = System.AppDomain.CurrentDomain.BaseDirectory;
                            string data_source_string = "Data Source=";
                            // The file name runs from just after "Data Source=" to the next ";" or
                            // to the end of the string. For "Data Source=data.mdb;Persist Security
                            // Info=False" it is "data.mdb".
                            int fileNameStart = DAL.Default.ConnectionString.IndexOf(data_source_string) + (data_source_string).Length;
                            int fileNameEnd = DAL.Default.ConnectionString.IndexOf(";", fileNameStart);
                            if (fileNameEnd < 0)
                            { fileNameEnd = DAL.Default.ConnectionString.Length; }
                            string fileName = DAL.Default.ConnectionString.Substring(fileNameStart, fileNameEnd - fileNameStart);
                            string dbFileToSearch = base_dir + "\\" + fileName;
                            // Checks the base directory first, then each parent in turn, until the
                            // file exists. Reaching a directory with no parent ends the search
                            // with FileNotFoundException, which the catch wraps in baDALException.
                            while (
                                    !System.IO.File.Exists(dbFileToSearch)
                                  )
                            {
                                if (System.IO.Directory.GetParent(base_dir) == null)
                                { throw new System.IO.FileNotFoundException("Access database not found in " + System.AppDomain.CurrentDomain.BaseDirectory + " or its parent directories", fileName); }
                                base_dir = System.IO.Directory.GetParent(base_dir).FullName;
                                dbFileToSearch = base_dir + "\\" + fileName;
                            }

                            //Create connection
                            string finalConnectionString = DAL.Default.ConnectionString.Replace("Data Source=" + fileName, "Data Source=" + dbFileToSearch);
                            // The relative name was replaced by the full path found, so the OleDb
                            // provider opens that exact file regardless of the working directory.
                            connection = new System.Data.OleDb.OleDbConnection(finalConnectionString);
                        }
                        else // The second access database (IDSystemCategory.mdb)
                        {
                            // Any other OLEDB host uses the connection string unchanged.
                            connection = new System.Data.OleDb.OleDbConnection(DAL.Default.ConnectionString);
                        }
                     break;
                }

                return connection;
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// An unrecognized DatabaseName returns null, as in CreateDBConnection.
        /// </summary>
        public static DbDataAdapter CreateDBDataAdapter()
        {            
            try
            {
                DbDataAdapter dbDataAdapter = null;
                switch (DAL.Default.DatabaseName)
                {
                    case "MSSQL":
                        dbDataAdapter = new SqlDataAdapter();
                        break;
                    case "MYSQL":
                        dbDataAdapter = new MySqlDataAdapter();
                        break;
                    case "OLEDB":
                        dbDataAdapter = new System.Data.OleDb.OleDbDataAdapter();
                        break;                   
                }
                return dbDataAdapter;
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Returns a bare command for the configured provider, or null for an unrecognized name.
        /// The caller sets Connection and CommandText.
        /// </summary>
        public static DbCommand CreateDBCommand()
        {
            try
            {
                DbCommand command = null;
                switch (DAL.Default.DatabaseName)
                {
                    case "MSSQL":
                        command = new SqlCommand();
                        break;
                    case "MYSQL":
                        command = new MySqlCommand();
                        break;
                    case "OLEDB":
                        command = new System.Data.OleDb.OleDbCommand();
                        break;
                }
                return command;
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// The connection is cast to the provider's own type, so a connection from a different
        /// provider throws InvalidCastException, which is wrapped in baDALException.
        /// </summary>
        public static DbCommand CreateDBCommand(string cmdText, DbConnection connection)
        {
            try
            {
                DbCommand command = null;
                switch (DAL.Default.DatabaseName)
                {
                    case "MSSQL":
                        command = new SqlCommand(cmdText, (SqlConnection)connection);
                        break;
                    case "MYSQL":
                        command = new MySqlCommand(cmdText, (MySqlConnection)connection);
                        break;
                    case "OLEDB":
                        command = new System.Data.OleDb.OleDbCommand(cmdText, (System.Data.OleDb.OleDbConnection)connection);
                        break;
                }
                return command;
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Returns a bare parameter for the configured provider, or null for an unrecognized name.
        /// </summary>
        public static DbParameter CreateDBParameter()
        {
            try
            {
                DbParameter parameter = null;
                switch (DAL.Default.DatabaseName)
                {
                    case "MSSQL":
                        parameter = new SqlParameter();
                        break;
                    case "MYSQL":
                        parameter = new MySqlParameter();
                        break;
                    case "OLEDB":
                        parameter = new System.Data.OleDb.OleDbParameter();
                        break;
                }
                return parameter;
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// The MilDbType is translated per provider through DBTypeConvertor, so one call can target
        /// SqlClient, MySQL or OleDb.
        /// </summary>
        public static DbParameter CreateDBParameter(string parameterName, MilDbType dbType, int size, ParameterDirection direction, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value, string xmlSchemaCollectionDatabase, string xmlSchemaCollectionOwningSchema, string xmlSchemaCollectionName)
        {
            try
            {
                DbParameter parameter = null;
                switch (DAL.Default.DatabaseName)
                {
                    case "MSSQL":
                        parameter = new SqlParameter(parameterName,
                            DBTypeConvertor.MilDbType2SqlDbType(dbType),
                            size, direction, precision, scale, sourceColumn, sourceVersion, sourceColumnNullMapping, value,
                            xmlSchemaCollectionDatabase, xmlSchemaCollectionOwningSchema, xmlSchemaCollectionName);
                        break;
                    case "MYSQL":
                        // This MySqlParameter constructor takes an isNullable flag (passed as
                        // false) and has no null-mapping argument, so SourceColumnNullMapping is
                        // set on the next line.
                        parameter = new MySqlParameter(parameterName,
                            DBTypeConvertor.MilDbType2MySqlDbType(dbType),
                            size, direction, false, precision, scale, sourceColumn, sourceVersion, value);
                        parameter.SourceColumnNullMapping = sourceColumnNullMapping;
                        break;
                    case "OLEDB":
                        // For OleDb, as for MySQL, the three XML schema collection arguments are
                        // not passed on.
                        parameter = new System.Data.OleDb.OleDbParameter(parameterName,
                            DBTypeConvertor.MilDbType2OleDbType(dbType),
                            size, direction, precision, scale, sourceColumn, sourceVersion, sourceColumnNullMapping, value);
                        break;
                }

                return parameter;
            }
            catch (Exception ex)
            { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// Name of the activated database (MSSQL | MYSQL | OLEDB)
        /// </summary>
        public static string DatabaseName
        {
            // Reads DAL.Default.DatabaseName on each access and wraps any failure in
            // baDALException.
            get
            {
                try { return DAL.Default.DatabaseName; }
                catch (Exception ex)
                { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            }
        }

        /// <summary>
        /// Activated database hostname (localhost | 192.168.0.200 | ...)
        /// </summary>
        public static string DBHostName
        {
            // A pass-through like DatabaseName. This value is what CreateDBConnection compares
            // with "MS Access".
            get
            {
                try { return DAL.Default.DBHostName; }
                catch (Exception ex)
                { throw new baDALException(ex, MethodBase.GetCurrentMethod()); }
            }
        }
    } 
}
