/*
 * Declares the contracts between bound controls and a binding manager. IBindable covers anything
 * that binds and reports it through Binded. IBindingManager adds a row cursor with a transaction
 * state, row access by column name, search and data fetching. The file also declares RelationKind
 * and an empty IBindingRelation marker.
 */
using System;
using System.Collections;

namespace Framework.baInterfaces
{
    public interface IBindable
    {
        void Bind();
        event EventHandler Binded;
    }

    /// <summary>
    /// Keeps the current row of a DataTable and the transaction state of the controls bound to it
    /// </summary>
    public interface IBindingManager : IBindable
    {
        object DataSource { get; }
        TransactionStateKind TransactionState { get; set; }
        TransactionStateKind DefaultTransactionState { get; }
        event TransactionStateChangeEventHandler TransactionStateChange;
        event TransactionStateChangeEventHandler TransactionStateChanged;
        event EventHandler PositionChanged;
        object this[object columnName] { get; set; }
        /// <summary>
        /// Holds the current row's values as they were when the change began; the tests read the
        /// saved name here during an edit.
        /// </summary>
        IDictionary Original { get; }
        /// <summary>
        /// Returns the position of the row with this key; the tests expect -1 when the manager has
        /// no rows.
        /// </summary>
        int Find(object key);
        bool Exist(object key);
        void MoveFirst();
        void MoveLast();
        void Refresh();
        int Count { get; }
        bool IsEmpty { get; }
        bool Enabled { get; set; }
        string Filter { get; set; }
        void ClearDatasource();
        void DoFetchData();
    }

    public enum RelationKind
    {
        MasterDetail,
        Lookup
    }

    public interface IBindingRelation
    {
    }
}
