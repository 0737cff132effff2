/*
 * Lists every transaction state in one enum, grouped by who uses it. It also declares the event
 * arguments and delegates that carry states and binding managers.
 * TransactionStateChangeEventHandler passes the old state and the new state as two separate
 * arguments, Was and Will. BindingManagerArgs hands the handler the manager itself, which the
 * confirmed and fetch-data events use.
 */
using System;

namespace Framework.baInterfaces
{
    /// <summary>
    /// Transaction states of a binding manager and of the controls bound to it
    /// </summary>
    public enum TransactionStateKind
    {
        // binding manager
        Begining,
        Adding,
        Editing,
        Deleting,
        /// <summary>
        /// DoneUpdate confirms a change and Undo cancels it; AddEditDelCtrl sets one of them and
        /// then returns to the default state.
        /// </summary>
        DoneUpdate,
        StillActive,
        Select,
        Comit,
        Undo,
        Refresh,
        // bound controls
        Default,
        Browsing,
        AddCancelling,
        EditCancelling,
        BeginningEdit,
        BeginningAdd,
        EndingEdit,
        // AddEditDelete without a binding manager
        Unconnected,
        // relations
        Browse,
        DraftIdle,
        DraftFind,
        DraftFindCurrent,
        DraftFindEmpty,
        DraftFindHasFocus,
        DraftFindFilter,
        DraftInsert,
        DraftUpdate,
        DraftDelete
    }

    public class TransactionStateChangeArgs : EventArgs
    {
        public TransactionStateChangeArgs(TransactionStateKind transactionState)
        {
            TransactionState = transactionState;
        }

        /// <summary>
        /// Unlike AddEditDelEventArgs and BindingManagerArgs, this state has a public setter.
        /// </summary>
        public TransactionStateKind TransactionState { get; set; }
    }

    public delegate void TransactionStateChangeEventHandler(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will);

    public class BindingManagerArgs : EventArgs
    {
        public BindingManagerArgs(IBindingManager bindingManager)
        {
            BindingManager = bindingManager;
        }

        public IBindingManager BindingManager { get; private set; }
    }

    public delegate void TransactionStateConfirmedEventHandler(object sender, BindingManagerArgs e);

    public delegate void FetchDataEventHandler(object sender, BindingManagerArgs e);
}
