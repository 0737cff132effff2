using System;

namespace Framework.baInterfaces
{
    /// <summary>
    /// How a bound control follows the transaction state of its binding manager
    /// </summary>
    public enum ComponentUsage
    {
        /// <summary>
        /// None and NoBehaviour are both 0, so they are one value, and also the default of a
        /// ComponentUsage field. A control with this usage does not follow the state.
        /// </summary>
        None = 0,
        NoBehaviour = 0,
        /// <summary>edits a field of the current row</summary>
        DataEntry,
        /// <summary>picks the current row</summary>
        Navigation
    }

    /// <summary>
    /// A control driven by a TransactionStateCtrl
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Set by the controller when the binding manager's state changes; Enabled follows from it
        /// for DataEntry and Navigation controls.
        /// </summary>
        TransactionStateKind TransactionState { get; set; }
        bool Enabled { get; set; }
    }

    public interface IButton
    {
        bool Enabled { get; set; }
        string Text { get; set; }
    }

    public class AddEditDelEventArgs : EventArgs
    {
        /// <summary>
        /// The state the buttons were in when the click happened.
        /// </summary>
        public AddEditDelEventArgs(TransactionStateKind transactionState)
        {
            TransactionState = transactionState;
        }

        public TransactionStateKind TransactionState { get; private set; }
    }

    public delegate void AddEditDelEventHandler(object sender, AddEditDelEventArgs e);

    /// <summary>
    /// One bar of four buttons acting on BindingManager; each click event carries the current
    /// transaction state.
    /// </summary>
    public interface IAddEditDelete
    {
        event AddEditDelEventHandler AddClick;
        event AddEditDelEventHandler ConfirmClick;
        event AddEditDelEventHandler DeleteClick;
        event AddEditDelEventHandler EditClick;
        event AddEditDelEventHandler TransactionStateChanged;
        IButton AddButton { get; }
        IButton ConfirmButton { get; }
        IButton DeleteButton { get; }
        IButton EditButton { get; }
        IBindingManager BindingManager { get; }
    }

    public interface IGrid
    {
    }

    public interface IComboBox
    {
    }

    public interface ITextBox
    {
    }

    public interface ITreeView
    {
    }
}
