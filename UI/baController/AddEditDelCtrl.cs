/*
 * Turns the clicks of an add, edit and delete button bar into transaction states of the bar's
 * binding manager, and keeps the four buttons' text and enabled flags in step with the state. The
 * constructor subscribes to the bar's click events and its TransactionStateChanged event, then
 * lays out the buttons once for the state it is given. Add, Edit and Delete go through Change,
 * which toggles: a second click on the same button ends the change with Undo. Confirm and Undo
 * both go through End, which sets the final state and then the manager's default state. Errors are
 * rethrown wrapped in a baException that names the failing method.
 */
using System;
using System.Reflection;
using Framework.baInterfaces;
using Framework.Lib;

namespace Framework.UI.baController
{
  /// <summary>
  /// Controlador que ejecuta las transiciones de la botonera add edit delete
  /// sobre su BindingManager y fija el estado de sus botones.
  /// </summary>
  public class AddEditDelCtrl
  {
    private IAddEditDelete oAddEditDelete;

    public AddEditDelCtrl(IAddEditDelete addEditDelete, TransactionStateKind transactionState)
    {
      oAddEditDelete = addEditDelete;
      oAddEditDelete.AddClick += new AddEditDelEventHandler(AddClick);
      oAddEditDelete.EditClick += new AddEditDelEventHandler(EditClick);
      oAddEditDelete.DeleteClick += new AddEditDelEventHandler(DeleteClick);
      oAddEditDelete.ConfirmClick += new AddEditDelEventHandler(ConfirmClick);
      oAddEditDelete.TransactionStateChanged += new AddEditDelEventHandler(TransactionStateChanged);
      // The first layout comes from the state passed in, not from the binding manager.
      SetButtons(transactionState);
    }

    private void AddClick(object sender, AddEditDelEventArgs e)
    {
      Change(TransactionStateKind.Adding);
    }

    private void EditClick(object sender, AddEditDelEventArgs e)
    {
      Change(TransactionStateKind.Editing);
    }

    private void DeleteClick(object sender, AddEditDelEventArgs e)
    {
      Change(TransactionStateKind.Deleting);
    }

    private void ConfirmClick(object sender, AddEditDelEventArgs e)
    {
      End(TransactionStateKind.DoneUpdate);
    }

    private void TransactionStateChanged(object sender, AddEditDelEventArgs e)
    {
      SetButtons(e.TransactionState);
    }

    /// <summary>
    /// Empieza el cambio; el botón que lo empezó lo cancela
    /// </summary>
    private void Change(TransactionStateKind change)
    {
      try
      {
        // Example: while Editing, a second Edit click finds the state already Editing and undoes
        // it; from any other state the click starts the new change.
        if (oAddEditDelete.BindingManager.TransactionState == change)
          End(TransactionStateKind.Undo);
        else
          oAddEditDelete.BindingManager.TransactionState = change;
      }
      catch(Exception err) {
        throw new baException(err, MethodBase.GetCurrentMethod());
      }
    }

    /// <summary>
    /// Termina el cambio y vuelve al estado por defecto del BindingManager
    /// </summary>
    private void End(TransactionStateKind end)
    {
      try
      {
        IBindingManager bindingManager = oAddEditDelete.BindingManager;
        // The final state is set first and the default state second, so listeners see both
        // transitions in this order.
        bindingManager.TransactionState = end;
        bindingManager.TransactionState = bindingManager.DefaultTransactionState;
      }
      catch(Exception err) {
        throw new baException(err, MethodBase.GetCurrentMethod());
      }
    }

    /// <summary>
    /// Fuera de un cambio: añadir, modificar y borrar; durante un cambio: confirmar y cancelar
    /// </summary>
    private void SetButtons(TransactionStateKind transactionState)
    {
      bool adding = transactionState == TransactionStateKind.Adding;
      bool editing = transactionState == TransactionStateKind.Editing;
      bool deleting = transactionState == TransactionStateKind.Deleting;
      // Example: Editing disables Add and Delete, shows Cancel on Edit and enables Confirm; any
      // state other than these three shows Add, Edit and Delete enabled and Confirm disabled.
      bool changing = adding || editing || deleting;

      SetButton(oAddEditDelete.AddButton, adding ? "Cancel" : "Add", !changing || adding);
      SetButton(oAddEditDelete.EditButton, editing ? "Cancel" : "Edit", !changing || editing);
      SetButton(oAddEditDelete.DeleteButton, deleting ? "Cancel" : "Delete", !changing || deleting);
      SetButton(oAddEditDelete.ConfirmButton, "Confirm", changing);
    }

    private static void SetButton(IButton button, string text, bool enabled)
    {
      button.Text = text;
      button.Enabled = enabled;
    }
  }
}
