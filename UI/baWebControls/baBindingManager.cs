/*
 * Tracks one current row of a DataTable across postbacks, keeping a dictionary snapshot of that
 * row, its original values, its primary key values and a transaction state in ViewState.
 * Navigation methods pick a DataRow and snapshot it into serializeableDataRow, whose setter raises
 * PositionChanged and records the row's keys; MovePrevious, MoveNext and the state machine use
 * those keys to find the row again. Setting TransactionState drives add, edit and delete: entering
 * Adding, Editing or Deleting captures the original row, and DoneUpdate raises the matching
 * confirmed event before writing the snapshot into the table. The table lives only in a field, so
 * each request starts without it until DataSource is assigned.
 */
using Framework.Lib;
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Framework.baInterfaces;

namespace Framework.UI.baWebControls
{
    #region baBindingManagerBuilder

    /// <summary>
    /// Derives from ObjectDataSource to reuse TypeName, SelectMethod and ViewState, but its own
    /// Selecting handler always cancels, so the select method is never invoked and rows reach the
    /// control only through the DataSource property.
    /// </summary>
    [ToolboxData("<{0}:baBindingManager runat=server></{0}:baBindingManager>")]
    public class baBindingManager : ObjectDataSource, IBindingManager
    {
        /// <summary>
        /// Suffix of the ViewState key that holds PrimaryKeysValue; changing it means keys saved by
        /// an earlier response are no longer found when the page posts back.
        /// </summary>
        const string Guid = "8D0A4c9e808F9F452C1A47A6";

        #region Events

        #region TransactionStateChange

        private TransactionStateChangeEventHandler TransactionStateChangeEvent;
        public event TransactionStateChangeEventHandler TransactionStateChange
        {
            // Synchronized accessors lock the instance while combining or removing, so two threads
            // subscribing at once cannot lose a handler; the same pattern is used for every event
            // in this class.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TransactionStateChangeEvent = (TransactionStateChangeEventHandler)Delegate.Combine(TransactionStateChangeEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TransactionStateChangeEvent = (TransactionStateChangeEventHandler)Delegate.Remove(TransactionStateChangeEvent, value);
            }
        }

        /// <summary>
        /// Raised first in the TransactionState setter, after PreCheck passes and before any row
        /// work, with Was holding the stored state and Will the requested one; handler exceptions
        /// are rethrown as baException together with this method.
        /// </summary>
        protected void OnTransactionStateChange(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
        {
            try
            {
                if (!(TransactionStateChangeEvent == null))
                {
                    TransactionStateChangeEvent(sender, Was, Will);
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        } //OnTransactionStateChange

        #endregion TransactionStateChange

        #region TransactionStateChanging
        private TransactionStateChangeEventHandler TransactionStateChangingEvent;
        public event TransactionStateChangeEventHandler TransactionStateChanging
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TransactionStateChangingEvent = (TransactionStateChangeEventHandler)Delegate.Combine(TransactionStateChangingEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TransactionStateChangingEvent = (TransactionStateChangeEventHandler)Delegate.Remove(TransactionStateChangingEvent, value);
            }
        }

        /// <summary>
        /// When the move is to DoneUpdate, exactly one of the three tests can match because Was
        /// holds a single state, so at most one confirmed event fires, and it fires before the
        /// TransactionStateChanging subscribers run. Moving to DoneUpdate from any other state
        /// raises only TransactionStateChanging.
        /// </summary>
        protected void OnTransactionStateChanging(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
        {
            if (Will.TransactionState == TransactionStateKind.DoneUpdate && Was.TransactionState == TransactionStateKind.Adding)
            {
                OnAddConfirmed(sender, new BindingManagerArgs(this));
            }
            if (Will.TransactionState == TransactionStateKind.DoneUpdate && Was.TransactionState == TransactionStateKind.Editing)
            {
                OnEditConfirmed(sender, new BindingManagerArgs(this));
            }
            if (Will.TransactionState == TransactionStateKind.DoneUpdate && Was.TransactionState == TransactionStateKind.Deleting)
            {
                OnDeleteConfirmed(sender, new BindingManagerArgs(this));
            }
            if (TransactionStateChangingEvent != null) TransactionStateChangingEvent(sender, Was, Will);
        } //OnTransactionStateChanging

        #endregion TransactionStateChanging

        #region TransactionStateChanged
        private TransactionStateChangeEventHandler TransactionStateChangedEvent;
        public event TransactionStateChangeEventHandler TransactionStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                TransactionStateChangedEvent = (TransactionStateChangeEventHandler)Delegate.Combine(TransactionStateChangedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                TransactionStateChangedEvent = (TransactionStateChangeEventHandler)Delegate.Remove(TransactionStateChangedEvent, value);
            }
        }

        /// <summary>
        /// Raised last in the TransactionState setter once the new state has been stored, and also
        /// by the Enabled setter with synthetic states, so handlers cannot assume a real transition
        /// happened.
        /// </summary>
        protected void OnTransactionStateChanged(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
        {
            try
            {
                if (TransactionStateChangedEvent != null) TransactionStateChangedEvent(sender, Was, Will);
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        } //OnTransactionStateChanged

        #endregion TransactionStateChanged

        #region AddConfirmed
        private TransactionStateConfirmedEventHandler AddConfirmedEvent;

        /// <summary>
        /// Event raised when [AddConfirmed]
        /// </summary>
        public event TransactionStateConfirmedEventHandler AddConfirmed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                AddConfirmedEvent = (TransactionStateConfirmedEventHandler)Delegate.Combine(AddConfirmedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                AddConfirmedEvent = (TransactionStateConfirmedEventHandler)Delegate.Remove(AddConfirmedEvent, value);
            }
        }

        /// <summary>
        /// Called only from OnTransactionStateChanging when Adding ends in DoneUpdate; at that
        /// moment the new row has not yet been added to the DataTable.
        /// </summary>
        protected void OnAddConfirmed(object sender, BindingManagerArgs e)
        {
            if (AddConfirmedEvent != null) AddConfirmedEvent(sender, e);
        } //OnAddConfirmed
        #endregion AddConfirmed

        #region DeleteConfirmed

        private TransactionStateConfirmedEventHandler DeleteConfirmedEvent;

        public event TransactionStateConfirmedEventHandler DeleteConfirmed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                DeleteConfirmedEvent = (TransactionStateConfirmedEventHandler)Delegate.Combine(DeleteConfirmedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                DeleteConfirmedEvent = (TransactionStateConfirmedEventHandler)Delegate.Remove(DeleteConfirmedEvent, value);
            }
        }

        /// <summary>
        /// Called when Deleting ends in DoneUpdate, before the row is removed from the DataTable,
        /// so handlers can still read the row being deleted.
        /// </summary>
        protected void OnDeleteConfirmed(object sender, BindingManagerArgs e)
        {
            if (DeleteConfirmedEvent != null) DeleteConfirmedEvent(sender, e);
        } //OnDeleteConfirmed
        #endregion DeleteConfirmed

        #region EditConfirmed
        private TransactionStateConfirmedEventHandler EditConfirmedEvent;

        public event TransactionStateConfirmedEventHandler EditConfirmed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EditConfirmedEvent = (TransactionStateConfirmedEventHandler)Delegate.Combine(EditConfirmedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                EditConfirmedEvent = (TransactionStateConfirmedEventHandler)Delegate.Remove(EditConfirmedEvent, value);
            }
        }

        /// <summary>
        /// Called when Editing ends in DoneUpdate, before the snapshot values are copied into the
        /// DataTable row.
        /// </summary>
        protected void OnEditConfirmed(object sender, BindingManagerArgs e)
        {
            if (EditConfirmedEvent != null) EditConfirmedEvent(sender, e);
        } //OnEditConfirmed
        #endregion
        #endregion  Events

        #region Properties
        /// <summary>
        /// ViewState key under which the current row snapshot is stored, and prefix of the key for
        /// the original snapshot; InstanciateADataRow fills it from the first DataTable it
        /// snapshots, so it keeps that first name afterwards.
        /// </summary>
        public string TableName
        {
            set
            {
                ViewState["TableName"] = value;
            }
            get
            {
                return (string)ViewState["TableName"];
            }
        }

        /// <summary>
        /// While TableName is null nothing is stored and the getter returns null, so every
        /// navigation and edit path treats the control as having no current row.
        /// </summary>
        internal SerializeableDataRow serializeableDataRow
        {
            get
            {
                try
                {
                    if (TableName == null) return null;
                    return (SerializeableDataRow)ViewState[TableName];
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            set
            {
                try
                {
                    if (TableName != null) ViewState[TableName] = value;
                    // PositionChanged is raised even when TableName is null; OnPositionChanged
                    // then reads the getter back, so PrimaryKeysValue becomes null in that case
                    // instead of keeping the previous row's keys.
                    OnPositionChanged(new EventArgs());
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }
        public int Count
        {
            get
            {
                // A DataSource that is not a DataTable makes this cast throw; a null DataSource
                // gives 0.
                DataTable dt = (DataTable)oDataSource;

                if (dt == null) return 0;
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Accès direct à une colonne du datatable
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerNonUserCode]
        public Object this[Object columnName]
        {
            // Writes only into the ViewState snapshot, never into the DataTable; the value reaches
            // the table when the state moves to DoneUpdate, through NewRow for an add or
            // SetRowData for an edit. Silently ignored when there is no current row.
            set
            {
                try
                {
                    if (serializeableDataRow != null) serializeableDataRow[columnName] = value;
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            // Returns null when there is no current row or the column is absent from the snapshot
            // (Hashtable lookup); otherwise the stored value goes through
            // StringLib<object>.GetStringNull before it is returned.
            get
            {
                try
                {
                    if (serializeableDataRow == null)
                        return null;

                    return StringLib<object>.GetStringNull(serializeableDataRow[columnName]);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Backed by a plain field rather than ViewState, so it is false again on every request;
        /// with false, a Find that misses falls back to the first row.
        /// </summary>
        private bool IfNotFoundMoveToLastRow
        {
            set
            {
                bIfNotFoundMoveToLastRow = value;
            }
            get
            {
                return bIfNotFoundMoveToLastRow;
            }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// Locates by primary key and makes that row current, but on a miss it falls back to the
        /// last or first row and returns that row's index. A result of 0 or more therefore only
        /// proves the table had rows; Exist tests the key itself. Example: three rows, key absent,
        /// flag false, so row 0 becomes current and 0 is returned. A table without a primary key
        /// returns -1 and leaves the current row unchanged.
        /// </summary>
        public int Find(object key)
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRow = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return -1;
                }

                DataTable dt = (DataTable)oDataSource;
                if (dt.Rows.Count > 0 && dt.PrimaryKey.Length > 0)
                {
                    DataRow dr = dt.Rows.Find(key);
                    if (dr == null)
                    {
                        if (IfNotFoundMoveToLastRow) dr = dt.Rows[dt.Rows.Count - 1];
                        else dr = dt.Rows[0];
                    }
                    serializeableDataRow = InstanciateADataRow(oDataSource, dr);
                    return dt.Rows.IndexOf(dr);
                }

                return -1;
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Same lookup as Find(object) but with a composite key; it checks key.Length rather than
        /// the table's primary key, so a table without a primary key makes Rows.Find throw, and a
        /// key with a different number of values than the primary key columns also throws, both
        /// rethrown as baException.
        /// </summary>
        private int Find(object[] key)
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRow = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return -1;
                }

                DataTable dt = (DataTable)oDataSource;
                if (dt.Rows.Count > 0 && key.Length > 0)
                {
                    DataRow dr = dt.Rows.Find(key);
                    if (dr == null)
                    {
                        if (IfNotFoundMoveToLastRow) 
                            dr = dt.Rows[dt.Rows.Count - 1];
                        else
                            dr = dt.Rows[0];
                    }
                    serializeableDataRow = InstanciateADataRow(oDataSource, dr);
                    return dt.Rows.IndexOf(dr);
                }

                return -1;
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }


        /// <summary>
        /// An empty table leaves the current row and PrimaryKeysValue as they were; otherwise the
        /// last row becomes current, which is where DataRowCollection.Add puts a newly inserted
        /// row.
        /// </summary>
        public void MoveLast()
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRow = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return;
                }

                DataTable dt = (DataTable)oDataSource;
                if (dt.Rows.Count == 0) return;
                DataRow dr = dt.Rows[dt.Rows.Count - 1];
                serializeableDataRow = InstanciateADataRow(oDataSource, dr);
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Mirror of MoveLast on row 0; an empty table leaves the current row untouched.
        /// </summary>
        public void MoveFirst()
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRow = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return;
                }

                DataTable dt = (DataTable)oDataSource;

                if (dt.Rows.Count == 0) return;
                DataRow dr = dt.Rows[0];
                serializeableDataRow = InstanciateADataRow(oDataSource, dr);
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The position is not stored as an index, so the current row is found again from
        /// PrimaryKeysValue in ViewState and then its predecessor is taken. Example: current row at
        /// index 2 moves to index 1; at index 0, or when the keys match no row (IndexOf gives -1),
        /// nothing changes.
        /// </summary>
        public void MovePrevious()
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRow = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return;
                }

                DataTable dt = (DataTable)oDataSource;

                if (this.PrimaryKeysValue != null && this.PrimaryKeysValue.Length > 0)
                {
                    DataRow dr = dt.Rows.Find(this.PrimaryKeysValue);
                    int iIndex = dt.Rows.IndexOf(dr);
                    if (dr != null && iIndex > 0)
                        serializeableDataRow = InstanciateADataRow(oDataSource, dt.Rows[iIndex - 1]);
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Like MovePrevious but forward; the bound index &lt; Count - 1 keeps the last row
        /// current. Example: with five rows, index 3 moves to 4 and index 4 stays.
        /// </summary>
        public void MoveNext()
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRow = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return;
                }

                DataTable dt = (DataTable)oDataSource;

                if (this.PrimaryKeysValue != null && this.PrimaryKeysValue.Length > 0)
                {
                    DataRow dr = dt.Rows.Find(this.PrimaryKeysValue);
                    int index = dt.Rows.IndexOf(dr);
                    if (dr != null && index >= 0 && index < dt.Rows.Count - 1)
                        serializeableDataRow = InstanciateADataRow(oDataSource, dt.Rows[index + 1]);
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region data Management

        /// <summary>
        /// The table is held only here and is not saved in ViewState; until it is assigned on a
        /// request, every Find and Move call clears the current row.
        /// </summary>
        Object oDataSource = null;
        bool bIfNotFoundMoveToLastRow = false;

        /// <summary>
        /// Resolves TypeName in this order: as written, then in App_Code, then in assemblies named
        /// by each dotted prefix, then in each assembly referenced by the page's assembly,
        /// returning null when all fail. Example: for A.B.C the prefix loop tries assemblies A,
        /// then A.B, then A.B.C. Type.GetType returns null rather than throwing on a miss, which is
        /// what lets each step fall through to the next.
        /// </summary>
        private Type GetType(string typeName)
        {
            // Try to get the type from the current executing assembly
            Type oType = Type.GetType(typeName);

            if (oType != null)
                return oType;

            // Try to get the type from the App_Code
            oType = Type.GetType(typeName + ", App_Code");

            if (oType != null)
                return oType;

            // Try to get the type by dynamically loading the reference assemblies
            string[] typeParts = typeName.Split('.');
            string typeNameToAssemble = "";
            foreach (string typePart in typeParts)
            {
                oType = Type.GetType(typeName + "," + typeNameToAssemble + typePart);

                if (oType != null)
                    return oType;
                typeNameToAssemble += typePart + ".";
            }

            AssemblyName[] oReferencedAssemblies = Page.GetType().Assembly.GetReferencedAssemblies();
            foreach (AssemblyName referencedAssemblyName in oReferencedAssemblies)
            {
                oType = Type.GetType(typeName + "," + referencedAssemblyName.ToString());

                if (oType != null)
                    return oType;
            }

            return oType;
        }

        /// <summary>
        /// Builds an empty table of SelectMethod's return type without calling the method;
        /// SelectMethod must name a single public method on the resolved type, and its return type
        /// must be a DataTable with a public parameterless constructor.
        /// </summary>
        private DataTable CreateTableFromTypeName()
        {
            Type oType = GetType(TypeName);

            if (oType == null)
                return null;

            MethodInfo oMethodInfo = oType.GetMethod(SelectMethod);
            return (DataTable)Activator.CreateInstance(oMethodInfo.ReturnType);
        }

        /// <summary>
        /// The Selecting handler must be attached here so no data-bound control can make the
        /// ObjectDataSource run its select method; the empty typed table then goes through the
        /// DataSource setter, which prepares a blank current row when the table has no rows.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Selecting += new ObjectDataSourceSelectingEventHandler(baBindingManager_Selecting);

            DataTable oDataTable = CreateTableFromTypeName();

            if (oDataTable != null)
                DataSource = CreateTableFromTypeName();
        }

        // current row, keys and transaction state live in the ViewState: track it also where
        // ObjectDataSource.TrackViewState only tracks its view (Mono)
        protected override void TrackViewState()
        {
            // StateBag only saves entries that change once tracking is on, so values written to
            // ViewState before this call are not persisted unless written again afterwards.
            base.TrackViewState();
            ((IStateManager)ViewState).TrackViewState();
        }

        void baBindingManager_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            // Canceling keeps ObjectDataSource from instantiating TypeName and calling
            // SelectMethod; bound controls receive no rows from this path.
            e.Cancel = true;
        }

        [System.ComponentModel.AttributeProvider(typeof(DataTable))]
        [Themeable(false)]
        [System.ComponentModel.Bindable(true)]
        public Object DataSource
        {
            get
            {
                return oDataSource;
            }
            set
            {
                // Si le dataset existe dejà dans le viewstate (posttraitement) on ignore le fait que un nouveau dataset a été créé.
                // Mais celui est le seul qui est synchrnonisé avec la couche de persistance, notemment si tu va effectuer un insert un update ou un delete dans la BD,
                // le new dataset sera utilisé 

                // Revient d'une post operation? gérer le cas du binding de plusieur objet sur un même datasource.
                // Dans ce cas, il me faut un seul objet table qqsoit le nbr de controles liés

                try
                {
                    // Only runs when no current row is stored yet, and only for an object whose
                    // immediate base class is DataTable: a plain DataTable (base
                    // MarshalByValueComponent) or a class two levels below DataTable is stored
                    // without a snapshot. With rows, row 0 becomes current; the setter fires
                    // PositionChanged while oDataSource still holds the previous value.
                    if (serializeableDataRow == null && value.GetType().BaseType == typeof(DataTable))
                    {
                        if (((DataTable)value).Rows.Count > 0)
                            serializeableDataRow = InstanciateADataRow(value, ((DataTable)value).Rows[0]);
                        else
                        {
                            // oDataSource has to be assigned before NewRow, because NewRow reads
                            // DataSource to create the row; that row is never added to the table.
                            oDataSource = value;
                            DataRow dr = NewRow();
                            serializeableDataRow = InstanciateADataRow(oDataSource, dr);
                            // InitOriginal clears both snapshots, leaving an empty current row
                            // that still knows its primary key columns, and the keys recorded by
                            // PositionChanged are then reset to null so later navigation does not
                            // search for the blank row.
                            InitOriginal(dr);
                            PrimaryKeysValue = null;
                        }
                    }
                    oDataSource = value;
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Removes the rows but keeps the current and original snapshots in ViewState, so bound
        /// values still show until the next navigation; the same immediate-base-class test as the
        /// DataSource setter applies.
        /// </summary>
        public void ClearDatasource()
        {
            if (DataSource != null && DataSource.GetType().BaseType == typeof(DataTable))
            {
                if (((DataTable)DataSource).Rows.Count > 0)
                {
                    ((DataTable)DataSource).Clear();
                }
            }
        }

        /// <summary>
        /// Returns null for any table whose immediate base class is not DataTable. The snapshot
        /// copies values, so later changes to the DataRow are not seen; a null row yields a
        /// snapshot with no values and no key columns.
        /// </summary>
        private SerializeableDataRow InstanciateADataRow(Object tbl, DataRow row)
        {
            try
            {
                if (tbl.GetType().BaseType == typeof(DataTable))
                {
                    if (TableName == null)
                        TableName = ((DataTable)tbl).TableName;

                    return new SerializeableDataRow(row);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region TransactionMGT
        /// <summary>
        /// Persisted in ViewState; a page that never set it reads Begining. Callers outside this
        /// class go through TransactionState, which adds the checks and events.
        /// </summary>
        private TransactionStateKind transactionState
        {
            set
            {
                try
                {
                    if (value == TransactionStateKind.Begining)
                        ViewState["TransactionStateViewState"] = TransactionStateKind.Begining;
                    else
                        ViewState["TransactionStateViewState"] = value;
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            get
            {
                try
                {
                    if (ViewState["TransactionStateViewState"] == null)
                        return TransactionStateKind.Begining;

                    return (TransactionStateKind)ViewState["TransactionStateViewState"];

                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Copies every snapshot entry into the row except read-only columns, so identity or
        /// computed columns keep the table's values. Every snapshot key must be a column of rw's
        /// table, otherwise the column lookup yields null and the call fails.
        /// </summary>
        private void SetRowData(DataRow rw)
        {
            try
            {
                if (serializeableDataRow != null)
                {
                    foreach (DictionaryEntry de in serializeableDataRow)
                    {
                        if (!rw.Table.Columns[(string)de.Key].ReadOnly)
                            rw[(string)de.Key] = de.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// True when the stored state and ts are both Begining or both not Begining; the requested
        /// value plays no part. Example: stored Editing with ts Editing passes; stored Editing with
        /// ts Begining, as on a fresh instance, fails.
        /// </summary>
        private bool PreCheck(TransactionStateKind val, TransactionStateKind VSVal)
        {
            try
            {
                bool bVal = VSVal == TransactionStateKind.Begining, bts = ts == TransactionStateKind.Begining;
                return ((bVal && bts) || (!bVal && !bts));
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Copies the key values typed into the snapshot into a new row before it is added,
        /// clearing ReadOnly on each key column for the copy; the finally block restores ReadOnly
        /// even when the assignment throws. Keys missing from the snapshot are skipped, leaving the
        /// row's default.
        /// </summary>
        private void GetRowPrimaryKeysValue(DataRow rw)
        {
            foreach (DataColumn dc in serializeableDataRow.PrimaryKeys)
            {
                if (dc != null)
                {
                    bool bReadOnly = dc.ReadOnly;
                    try
                    {
                        dc.ReadOnly = false;
                        if (serializeableDataRow[dc.ToString()] != null)
                            rw[dc.ToString()] = serializeableDataRow[dc.ToString()];
                    }
                    finally
                    {
                        dc.ReadOnly = bReadOnly;
                    }
                }
            }
        }

        public TransactionStateKind TransactionState
        {
            get
            {
                return transactionState;
            }

            set
            {
                // ncs is what finally gets stored; branches below may downgrade it to StillActive,
                // so the saved state can differ from the requested value.
                TransactionStateChangeArgs ncs = new TransactionStateChangeArgs(value);
                try
                {
                    if (PreCheck(ncs.TransactionState, transactionState))
                    {
                        OnTransactionStateChange(this, new TransactionStateChangeArgs(transactionState), ncs);
                        switch (value)
                        {
                            #region Adding
                            // Records the current row's keys, captures that row as the original,
                            // then empties the snapshot so bound editors start blank for the new
                            // record; the keys entered afterwards are what GetRowPrimaryKeysValue
                            // copies at DoneUpdate.
                            case TransactionStateKind.Adding:
                                if (serializeableDataRow != null)
                                {
                                    // Original Value -->
                                    PrimaryKeysValue = serializeableDataRow.PrimaryKeysValue; // Set the PK to move to the fetched row and create the original value
                                    if (PrimaryKeysValue != null && PrimaryKeysValue.Length > 0)
                                        FindOriginal(PrimaryKeysValue);
                                    // Original Value <--
                                    serializeableDataRow.Clear();
                                }
                                OnTransactionStateChanging(this, new TransactionStateChangeArgs(transactionState), new TransactionStateChangeArgs(value));

                                break;
                            #endregion
                            #region Editing
                            // Editing and Deleting keep the snapshot's values and only capture the
                            // original, so the row being edited or deleted stays visible to bound
                            // controls.
                            case TransactionStateKind.Editing:
                            case TransactionStateKind.Deleting:
                                if (serializeableDataRow != null)
                                {
                                    // Original Value -->
                                    PrimaryKeysValue = serializeableDataRow.PrimaryKeysValue; // Set the PK to move to the fetched row and create the original value
                                    if (PrimaryKeysValue != null && PrimaryKeysValue.Length > 0)
                                        FindOriginal(PrimaryKeysValue);
                                    // Original Value <--
                                }
                                OnTransactionStateChanging(this, new TransactionStateChangeArgs(transactionState), new TransactionStateChangeArgs(value));
                                break;
                            #endregion
                            #region Begining
                            case TransactionStateKind.Begining:
                                OnTransactionStateChanging(this, new TransactionStateChangeArgs(transactionState), new TransactionStateChangeArgs(value));
                                break;
                            #endregion
                            #region StillActive | Select | Comit | Undo | Refresh (txns de fin)
                            case TransactionStateKind.StillActive:
                            case TransactionStateKind.Select:
                            case TransactionStateKind.Comit:
                            case TransactionStateKind.Undo:
                            case TransactionStateKind.Refresh:
                                // Find moves back to the row matching the stored keys, or falls
                                // back to the first or last row, so on a non-empty table with
                                // stored keys the empty branch is taken. Example: Undo on an empty
                                // table reaches the else branch, clears the snapshot and stores
                                // StillActive.
                                if ((PrimaryKeysValue != null && PrimaryKeysValue.Length > 0 && Find(PrimaryKeysValue) >= 0) || ncs.TransactionState == TransactionStateKind.Begining)
                                {
                                    // on verifie si le record a ete trouvé et on l'annule l'etat, la raison d'etre de cette operation est d'éviter le correctif suivant ((NewDataSetInstance == null || PrimaryKeysValue == null))
                                    // car il in faut pas creer une ligne dans le dataset (pas fail case oblige, je risque de ne pas atteindre le field case et d'avoir un champ vide dans le textbox)
                                }
                                else
                                {
                                    if (serializeableDataRow != null && ((DataTable)DataSource).Rows.Count <= 0)
                                    {
                                        // cela signifie que il n'existe pas dans la base de donnés et qu'on a pas executé un DMLMGT ou non et juste annule les modif
                                        ncs.TransactionState = TransactionStateKind.StillActive;
                                        serializeableDataRow.Clear();

                                    }
                                }
                                // Handlers receive the requested value even when ncs was
                                // downgraded above; only the final TransactionStateChanged carries
                                // the downgraded state.
                                OnTransactionStateChanging(this, new TransactionStateChangeArgs(transactionState), new TransactionStateChangeArgs(value));
                                break;
                            #endregion
                            #region DMLMGT
                            case TransactionStateKind.DoneUpdate:
                                // Raised before the table changes while transactionState still
                                // holds the operation, so the confirmed handlers run against the
                                // unmodified DataTable; the inner switch then acts on that prior
                                // state.
                                OnTransactionStateChanging(this, new TransactionStateChangeArgs(transactionState), new TransactionStateChangeArgs(value));
                                switch (transactionState)
                                {
                                    #region OperationType==Insert
                                    case TransactionStateKind.Adding:
                                        if (DataSource.GetType().BaseType == typeof(DataTable))
                                        {
                                            // NewRow fills the row from the snapshot; constraint
                                            // checking on the owning DataSet is turned off before
                                            // the add, and MoveLast then makes the appended row
                                            // current and re-records its keys.
                                            DataRow dr = NewRow();
                                            if (dr.Table.DataSet != null)
                                                dr.Table.DataSet.EnforceConstraints = false;
                                            GetRowPrimaryKeysValue(dr); // copy pk to the new record
                                            dr.Table.Rows.Add(dr);
                                            // cache
                                            MoveLast();
                                        }
                                        break;
                                    #endregion
                                    #region OperationType==Delete
                                    case TransactionStateKind.Deleting:
                                        if (DataSource.GetType().BaseType == typeof(DataTable))
                                        {
                                            DataTable dt = (DataTable)DataSource;
                                            // The row is located through the keys recorded when
                                            // Deleting began.
                                            DataRow dr = dt.Rows.Find(this.PrimaryKeysValue);
                                            dt.Rows.Remove(dr);
                                            // cache
                                            if (PrimaryKeysValue != null && PrimaryKeysValue.Length > 0)
                                            {
                                                // With rows left, Find falls back to another row and
                                                // returns 0 or more, so this branch runs only when
                                                // the last row was deleted. Example: deleting the
                                                // only row leaves an empty table, Find returns -1,
                                                // both snapshots are reset to a blank row and the
                                                // state is stored as StillActive; deleting one of
                                                // three rows moves to row 0 instead.
                                                if (Find(PrimaryKeysValue) < 0)
                                                {
                                                    if (serializeableDataRow != null)
                                                    {
                                                        ncs.TransactionState = TransactionStateKind.StillActive;
                                                        serializeableDataRow.Clear();
                                                        serializeableDataRowOriginal.Clear();
                                                        InitOriginal(NewRow());
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    #endregion
                                    #region OperationType==Update
                                    case TransactionStateKind.Editing:
                                        if (DataSource.GetType().BaseType == typeof(DataTable))
                                        {
                                            DataTable dt = (DataTable)DataSource;
                                            // Writes the edited values into the stored row, then
                                            // Find snapshots it again so read-only and
                                            // table-computed columns show the table's values
                                            // rather than the edited copy.
                                            DataRow dr = dt.Rows.Find(PrimaryKeysValue);
                                            SetRowData(dr);
                                            // cache
                                            if (PrimaryKeysValue != null && PrimaryKeysValue.Length > 0)
                                                Find(PrimaryKeysValue);
                                        }
                                        break;
                                    #endregion
                                    #region OperationType==Default
                                    case TransactionStateKind.Begining:
                                    case TransactionStateKind.StillActive:
                                    case TransactionStateKind.Select:
                                    case TransactionStateKind.Comit:
                                    case TransactionStateKind.Undo:
                                    case TransactionStateKind.Refresh:
                                        // For DoneUpdate arriving from a non-editing state nothing
                                        // is written; the current row is only re-read from the
                                        // table by its keys.
                                        if (PrimaryKeysValue != null && PrimaryKeysValue.Length > 0)
                                        {
                                            Find(PrimaryKeysValue);
                                        }
                                        break;
                                        #endregion
                                }
                                break;
                            #endregion
                        }

                        // transactionState is assigned before the event, so both Was and Will
                        // passed to TransactionStateChanged carry the new state.
                        transactionState = ncs.TransactionState;
                        OnTransactionStateChanged(this, new TransactionStateChangeArgs(transactionState), ncs);
                    }
                    else
                    {
                        // When PreCheck fails no event is raised; the request is stored only if ts
                        // is not Begining. Example: on a fresh instance with stored Editing,
                        // setting Select stores nothing but sets ts, so the next assignment passes
                        // PreCheck.
                        if (ts != TransactionStateKind.Begining)
                            transactionState = ncs.TransactionState;
                    }
                    // ts is updated on every assignment, including ones rejected by PreCheck, so
                    // it always holds the last requested state for this instance.
                    ts = ncs.TransactionState; // save the last valide transaction state
                }

                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Builds a detached row from the snapshot values; callers decide whether it is added to
        /// the table. DataSource must be a DataTable here.
        /// </summary>
        private DataRow NewRow()
        {
            try
            {
                DataTable dt = (DataTable)DataSource;
                DataRow dr = dt.NewRow();
                SetRowData(dr);
                return dr;
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Saved in ViewState as the string form produced by StringLib&lt;object&gt;.Array2Str and
        /// rebuilt with Str2Array on each read, so each get returns a new array; null clears the
        /// entry.
        /// </summary>
        public object[] PrimaryKeysValue
        {
            set
            {
                try
                {
                    if (value == null)
                        ViewState["PrimaryKeysValue" + Guid] = null;
                    else
                        ViewState["PrimaryKeysValue" + Guid] = StringLib<object>.Array2Str(value);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            get
            {
                try
                {
                    if (ViewState["PrimaryKeysValue" + Guid] == null)
                        return null;
                    return StringLib<object>.Str2Array(null, ViewState["PrimaryKeysValue" + Guid].ToString());
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }
        #endregion TransactionMGT

        #region ORIGINAL DATASOURCE MGT
        /// <summary>
        /// Read-only view of the values captured when Adding, Editing or Deleting began, for
        /// comparing against the edited snapshot.
        /// </summary>
        public IDictionary Original
        {
            get
            {
                return serializeableDataRowOriginal;
            }
        }

        /// <summary>
        /// Stored under TableName followed by "Original", next to the current snapshot, and read as
        /// null while TableName is unset.
        /// </summary>
        internal SerializeableDataRow serializeableDataRowOriginal
        {

            set
            {
                try
                {
                    ViewState[TableName + "Original"] = value;
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            get
            {
                try
                {
                    if (TableName == null) return null;
                    return (SerializeableDataRow)ViewState[TableName + "Original"];
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Unlike Find there is no fallback row: a key that matches nothing builds a snapshot from
        /// null, so Original exposes no values, and -1 is returned.
        /// </summary>
        internal int FindOriginal(object[] key)
        {
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRowOriginal = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                    return -1;
                }

                DataTable dt = (DataTable)oDataSource;
                DataRow dr = dt.Rows.Find(key);
                serializeableDataRowOriginal = InstanciateADataRow(oDataSource, dr);
                return dt.Rows.IndexOf(dr);
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        // original data are the one of the state StillActive
        internal void InitOriginal(DataRow InitByRow)
        {
            // Requires a current snapshot, since it is cleared right after the original is built;
            // both snapshots end up empty but keep the primary key columns of InitByRow's table.
            try
            {
                if (oDataSource == null)
                {
                    serializeableDataRowOriginal = null; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)

                    return;
                }

                // pk is the same as the present state
                serializeableDataRowOriginal = InstanciateADataRow(oDataSource, InitByRow);
                serializeableDataRow.Clear();
                serializeableDataRowOriginal.Clear();
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        } 
        #endregion

        #region PositionChanged
        private EventHandler PositionChangedEventHandler;

        /// <summary>
        /// Event raised when [PositionChange]
        /// </summary>
        public event EventHandler PositionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                PositionChangedEventHandler = (EventHandler)Delegate.Combine(PositionChangedEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                PositionChangedEventHandler = (EventHandler)Delegate.Remove(PositionChangedEventHandler, value);
            }
        }

        /// <summary>
        /// Subscribers run before PrimaryKeysValue is updated, so inside a handler the indexer
        /// already returns the new row's values while PrimaryKeysValue still holds the previous
        /// row's keys.
        /// </summary>
        protected void OnPositionChanged(EventArgs e)
        {
            if (PositionChangedEventHandler != null)
            {
                PositionChangedEventHandler(this, e);
            }
            PrimaryKeysValue = serializeableDataRow == null ? null : serializeableDataRow.PrimaryKeysValue;
        } 
        #endregion

        public string Filter
        {
            set
            {
                ViewState["sTableName"] = value;
            }
            get
            {
                return (string)ViewState["sTableName"];
            }
        }

        #region FetchData
        private FetchDataEventHandler FetchDataEvent;

        /// <summary>
        /// Nothing in this class loads rows itself; DoFetchData only raises this event, and rows
        /// reach the control through DataSource.
        /// </summary>
        public event FetchDataEventHandler FetchData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                FetchDataEvent = (FetchDataEventHandler)Delegate.Combine(FetchDataEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                FetchDataEvent = (FetchDataEventHandler)Delegate.Remove(FetchDataEvent, value);
            }
        }

        protected void OnFetchData(object sender, BindingManagerArgs e)
        {
            if (FetchDataEvent != null) FetchDataEvent(sender, e);
        } //OnFetchData

        /// <summary>
        /// Appeler explicitement pour faire un binding
        /// </summary>
        public void DoFetchData()
        {
            OnFetchData(this, new BindingManagerArgs(this));
        }
        #endregion

        #region DataBind
        public override void DataBind()
        {
            // After the base binding, a stored snapshot with no recorded keys but a non-empty
            // table moves to the first row. Otherwise, in Select state, an emptied snapshot (first
            // key value null, as after Clear) is refilled by Find from the recorded keys. The else
            // branch reads the first key value, so the table needs a primary key.
            base.DataBind();
            if (serializeableDataRow != null)
            {
                if (PrimaryKeysValue == null && Count > 0)
                    MoveFirst();
                else
                {
                    if (serializeableDataRow.PrimaryKeysValue[0] == null && TransactionState == TransactionStateKind.Select)
                    {
                        Find(PrimaryKeysValue); // find
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Tests the key without moving the current row and without the fallback Find uses; false
        /// for a missing table, an empty table or a table without a primary key.
        /// </summary>
        public bool Exist(object key)
        {
            try
            {
                if (oDataSource == null)
                {
                    return false; // sinon si il n'existe pas le dataset est inchangé (l'etat est le même)
                }

                DataTable dt = (DataTable)oDataSource;
                if (dt.Rows.Count > 0 && dt.PrimaryKey.Length > 0)
                {
                    DataRow dr = dt.Rows.Find(key);
                    if (dr == null)
                    {
                        return false;
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        public bool IsEmpty
        {
            get
            {
                // True for a missing or empty table; a DataSource that is not a DataTable makes
                // the cast throw.
                DataTable dt = (DataTable)oDataSource;
                if (!(dt != null && dt.Rows != null && dt.Rows.Count > 0)) return true;
                return false;
            }
        }
        #region ISaveLoadRowData
        public void SaveRowData(IDictionary storage)
        {
        }
        public void RestoreRowData(IDictionary storage)
        {
        }
        #endregion
        /// <summary>
        /// Persisted in ViewState; a page that never set it reads true.
        /// </summary>
        private bool bEnabled
        {
            set
            {
                ViewState["bEnabled"] = value;
            }
            get
            {
                if (ViewState["bEnabled"] == null)
                    return true;
                return bool.Parse(ViewState["bEnabled"].ToString());
            }
        }
        /// <summary>
        /// Begining here means nothing is saved; any other value is the transaction state captured
        /// when the control was disabled.
        /// </summary>
        private TransactionStateKind OldEnableDisableTransactionState
        {
            set
            {
                try
                {
                    if (value == TransactionStateKind.Begining)
                        ViewState["OldEDTS"] = TransactionStateKind.Begining;
                    else
                        ViewState["OldEDTS"] = value;
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            get
            {
                try
                {
                    if (ViewState["OldEDTS"] == null)
                        return TransactionStateKind.Begining;

                    return (TransactionStateKind)ViewState["OldEDTS"];
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }
        public bool Enabled
        {
            set
            {
                // Neither branch changes TransactionState itself; only TransactionStateChanged is
                // raised so bound controls can react. Example: while Editing, Enabled = false
                // saves Editing and raises (Editing, Begining); Enabled = true then raises
                // (Begining, Editing) and resets the saved state. Disabling while in Begining
                // saves nothing, so re-enabling raises no event, and a second disable raises
                // nothing either.
                bEnabled = value;

                if (bEnabled) // Le controle à retrouvé son état normal (desabled --> enabled)
                {
                    // Si aucun controle est lié a cet objet, cela ne s'execute pas
                    if (OldEnableDisableTransactionState != TransactionStateKind.Begining)
                    {
                        OnTransactionStateChanged(this, new TransactionStateChangeArgs(TransactionStateKind.Begining), new TransactionStateChangeArgs(OldEnableDisableTransactionState));
                        OldEnableDisableTransactionState = TransactionStateKind.Begining;
                    }
                }
                else // Le controle a été dèsactivé (enabled --> desabled)
                {
                    // Si aucun controle est lié a cet objet, cela ne s'execute pas
                    if (OldEnableDisableTransactionState == TransactionStateKind.Begining)
                    {
                        // on suppose que l'etat le plus en adequation est le present etat, par contre en end mode les modifs sont annulés
                        OldEnableDisableTransactionState = TransactionState;
                        OnTransactionStateChanged(this, new TransactionStateChangeArgs(TransactionState), new TransactionStateChangeArgs(TransactionStateKind.Begining));
                    }
                }
            }
            get
            {
                return bEnabled;
            }
        }
        public void Refresh()
        {
            // Re-applies the stored state through the public setter, so the matching case runs
            // again, such as finding the row by its keys, subject to PreCheck and with all its
            // events.
            TransactionState = transactionState;
        }
        /// <summary>
        /// State that Bind applies; Begining when never set.
        /// </summary>
        public TransactionStateKind DefaultTransactionState
        {
            get
            {
                try
                {
                    if (ViewState["_defaultTransactionState"] == null)
                        return TransactionStateKind.Begining;

                    return (TransactionStateKind)(ViewState["_defaultTransactionState"]);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            set
            {
                try
                {
                    if (value == TransactionStateKind.Begining)
                        ViewState["_defaultTransactionState"] = TransactionStateKind.Begining;
                    else
                        ViewState["_defaultTransactionState"] = value;
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        #region Bind() #region EndBind
        public void Bind()
        {
            // Binded handlers run before any transaction event raised by applying
            // DefaultTransactionState.
            OnBinded(this, new EventArgs());
            TransactionState = DefaultTransactionState;
        }

        private EventHandler BindedEvent;

        public event EventHandler Binded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                BindedEvent = (EventHandler)Delegate.Combine(BindedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                BindedEvent = (EventHandler)Delegate.Remove(BindedEvent, value);
            }
        }

        protected void OnBinded(object sender, EventArgs e)
        {
            if (BindedEvent != null) BindedEvent(sender, e);
        } //OnBinded
        #endregion Bind #region EndBind

        /// <summary>
        /// Instance field, not ViewState, so it is Begining again on every request; only the
        /// TransactionState setter and PreCheck use it.
        /// </summary>
        private TransactionStateKind ts = TransactionStateKind.Begining; // last transactionkind state

        public int Position
        {
            get { return -1; }
            set { }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // At design time only a label with the ID is written; at run time the base
            // ObjectDataSource render runs.
            if (this.DesignMode)
                writer.Write("<b>Binding Manager:</b>" + this.ID);

            else
                base.Render(writer);
        }

        #endregion

        #region serializeableDataRow
        /// <summary>
        /// Implementing IC
        /// </summary>
        [Serializable]
        internal class SerializeableDataRow : ISerializable, IDictionary
        {
            /// <summary>
            /// Suffix on the two bookkeeping entries written to SerializationInfo; the
            /// deserializing constructor uses it to tell them apart from column values, so a column
            /// whose name contains it would be dropped on read, and changing it breaks reading
            /// snapshots saved with the old value.
            /// </summary>
            const string guid = "B3C1005707884674981E92BB9133304E"; // Do not change this variable !!!

            #region serializeableDataRowCode

            /// <summary>
            /// Sérialisable dictionary
            /// </summary>
            private Hashtable RowValueCollection;
            /// <summary>
            /// Hashtable semantics: a missing column reads as null and assigning adds or overwrites
            /// the entry.
            /// </summary>
            public Object this[Object index]
            {
                get { return RowValueCollection[index]; }
                set { RowValueCollection[index] = value; }
            }

            public DataColumn[] PrimaryKeys
            {
                get
                {
                    return primaryKeys;
                }
            }

            /// <summary>
            /// Values in the order of the primary key columns; after Clear every entry is null but
            /// the array keeps its length. Example: key column Id with value 42 gives {42}, and
            /// after Clear {null}, which is what DataBind tests.
            /// </summary>
            public object[] PrimaryKeysValue
            {
                get
                {
                    try
                    {
                        object[] OO = new object[primaryKeys.Length];
                        for (int i = 0; i < primaryKeys.Length; i++)
                        {
                            OO[i] = RowValueCollection[primaryKeys[i].ToString()];
                        }
                        return OO;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }
            #endregion
        

            private DataColumn[] primaryKeys = null;
            /// <summary>
            /// Number of primary key columns, written with the snapshot so the deserializing
            /// constructor can size primaryKeys before StringLib fills it.
            /// </summary>
            private short DataColumnLen = 0;

            #region serializeableDataRow

            #region Constructors

            public SerializeableDataRow(DataRow theDataRow)
            {
                try
                {
                    if (theDataRow != null)
                    {
                        // The key columns are taken from the row's table; every column is then
                        // copied by name, DBNull values included.
                        primaryKeys = theDataRow.Table.PrimaryKey;
 
                        DataColumnLen = (short)primaryKeys.Length;
                        
                        // theDataRow.Table.Columns.len dans le cas d'un client on peut avoir des colones ajoutées séparement.
                        RowValueCollection = new System.Collections.Hashtable(theDataRow.Table.Columns.Count);
                        foreach (DataColumn dc in theDataRow.Table.Columns)
                        {
                            RowValueCollection[dc.ColumnName] = theDataRow[dc.ColumnName];
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }


            public SerializeableDataRow(SerializationInfo info, StreamingContext context)
            {
                try
                {
                    RowValueCollection = new System.Collections.Hashtable();
                    // A snapshot serialized without values has no entries, leaving an empty
                    // dictionary and null primaryKeys. Otherwise the two bookkeeping entries are
                    // read first, and every other entry becomes a column value under its own name.
                    if (info.MemberCount > 0)
                    {
                        DataColumnLen = info.GetInt16("DataColumnLen" + guid);
                        string str = info.GetString("PrimaryKeysStr" + guid);
                        primaryKeys = new DataColumn[DataColumnLen];
                        StringLib<DataColumn>.Str2Array(primaryKeys, str);
                        SerializationInfoEnumerator e = info.GetEnumerator();
                        while (e.MoveNext())
                        {
                            if (e.Name.IndexOf(guid) < 0)
                                RowValueCollection[e.Name] = info.GetValue(e.Name, e.ObjectType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            #endregion
            #region Methodes
            /// <summary>
            /// Removes the values only; primaryKeys is kept, so the key columns are still known
            /// afterwards.
            /// </summary>
            public void Clear()
            {
                RowValueCollection.Clear();
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                try
                {
                    // Keys are cast to string, so only column-name keys may be added; each value
                    // must itself be serializable by the ViewState formatter.
                    if (RowValueCollection != null)
                    {
                        info.AddValue("DataColumnLen" + guid, DataColumnLen);
                        string str = StringLib<DataColumn>.Array2Str(PrimaryKeys);
                        info.AddValue("PrimaryKeysStr" + guid, str);

                        IDictionaryEnumerator e = RowValueCollection.GetEnumerator();
                        while (e.MoveNext())
                        {
                            DictionaryEntry It = (DictionaryEntry)e.Current;
                            info.AddValue((string)It.Key, It.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            #endregion
            #endregion

            #region IDictionary Members

            public void Add(object key, object value)
            {
                try
                {
                    // Unlike the indexer, Hashtable.Add throws when the key already exists; the
                    // error is rethrown as baException.
                    RowValueCollection.Add(key, value);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            public bool Contains(object key)
            {
                try
                {
                    return RowValueCollection.Contains(key);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            /// <summary>
            /// SetRowData iterates this to push snapshot values into a DataRow.
            /// </summary>
            public IDictionaryEnumerator GetEnumerator()
            {
                try
                {
                    return RowValueCollection.GetEnumerator();
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            public bool IsFixedSize
            {
                get
                {
                    try
                    {
                        return RowValueCollection.IsFixedSize;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    try
                    {
                        return RowValueCollection.IsReadOnly;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

            public ICollection Keys
            {
                get
                {
                    try
                    {
                        return RowValueCollection.Keys;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

            public void Remove(object key)
            {
                try
                {
                    RowValueCollection.Remove(key);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            public ICollection Values
            {
                get
                {
                    try
                    {
                        return RowValueCollection.Values;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }
            #endregion IDictionary Members

            #region ICollection Members

            public void CopyTo(Array array, int index)
            {
                try
                {
                    RowValueCollection.CopyTo(array, index);
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            public int Count
            {
                get
                {
                    try
                    {
                        return RowValueCollection.Count;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    try
                    {
                        return RowValueCollection.IsSynchronized;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

            public object SyncRoot
            {
                get
                {
                    try
                    {
                        return RowValueCollection.SyncRoot;
                    }
                    catch (Exception ex)
                    {
                        throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

            #endregion ICollection Members

            #region IEnumerable Members

            /// <summary>
            /// Same enumerator as the public GetEnumerator, returned for non-generic foreach.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                try
                {
                    return RowValueCollection.GetEnumerator();
                }
                catch (Exception ex)
                {
                    throw new baException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            #endregion  IEnumerable Members
        }
        #endregion
    }
}
