/*
 * Passes a transaction state to one IState control and enables the control according to its
 * ComponentUsage. Instances come only through GetTransactionStateCtrl, because the constructor is
 * private. Data-entry controls are enabled only while Adding or Editing. Navigation controls are
 * enabled only when the state is none of Adding, Editing or Deleting. Any other usage leaves
 * Enabled untouched. The state is assigned before Enabled, and any failure is rethrown as a
 * baException.
 */
using System;
using System.Reflection;
using Framework.baInterfaces;
using Framework.Lib;

namespace Framework.UI.baController
{
    /// <summary>
    /// State machine of a bound control: hands it the transaction state of its binding manager
    /// and enables it by its usage
    /// </summary>
    public class TransactionStateCtrl
    {
        private IState control;
        private ComponentUsage usage;

        private TransactionStateCtrl(IState control, ComponentUsage usage)
        {
            this.control = control;
            this.usage = usage;
        }

        public static TransactionStateCtrl GetTransactionStateCtrl(IState control, ComponentUsage usage)
        {
            return new TransactionStateCtrl(control, usage);
        }

        public void SetTransactionStateState(TransactionStateKind transactionState)
        {
            try
            {
                control.TransactionState = transactionState;
                bool editing = transactionState == TransactionStateKind.Adding || transactionState == TransactionStateKind.Editing;
                if (usage == ComponentUsage.DataEntry)
                    control.Enabled = editing;
                else if (usage == ComponentUsage.Navigation)
                    control.Enabled = !editing && transactionState != TransactionStateKind.Deleting;
            }
            catch (Exception e)
            {
                throw new baException(e, MethodBase.GetCurrentMethod());
            }
        }
    }
}
