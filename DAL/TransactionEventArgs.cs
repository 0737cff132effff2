using System;
using System.Data;
using System.Data.SqlClient;
namespace Framework.DAL
{
    /// <summary>
    /// Holds database transaction event arguments for sql and other DBs
    /// </summary>
    public class TransactionEventArgs : EventArgs
    {
        /// <summary>
        /// Every constructor sets this to the transaction the event concerns.
        /// </summary>
        public IDbTransaction iDbTransaction;
        public Object ApplicationID = null;
        /// <summary>
        /// the table name that the ApplicationID column resides
        /// </summary>
        public string TableHoldingApplicationID = null;
        /// <summary>
        /// Name of the class that is listening to the propagate
        /// </summary>
        public string PropagateTo = null;
        /// <summary>
        /// which class has called this propagate
        /// </summary>
        public string CalledFrom = null;
        /// <summary>
        /// Fucntion name which we call in propagate class
        /// </summary>
        public string PropagateMethodName = null;
        /// <summary>
        /// Objects to be sent to propagate class function
        /// </summary>
        public Object[] PropagateMethodParams = null;

        /// <summary>
        /// Only the status and transaction are set here; ApplicationID, the table name and all
        /// propagate fields stay null.
        /// </summary>
        public TransactionEventArgs(TransactionTypeName status, IDbTransaction theDbTransaction)
        {
            iDbTransaction = theDbTransaction;
            this.TransactionType = status;
        }

        /// <summary>
        /// The propagate fields stay null here; use the longest overload when the propagate details
        /// are needed.
        /// </summary>
        public TransactionEventArgs(TransactionTypeName status, Object applicationID, string tableHoldingApplicationID, IDbTransaction theDbTransaction)
        {
            this.TableHoldingApplicationID = tableHoldingApplicationID;
            this.ApplicationID = applicationID;
            iDbTransaction = theDbTransaction;
            this.TransactionType = status;
        }

        /// <summary>
        /// The CalledFrom parameter hides the field of the same name, so that field is set through
        /// this.
        /// </summary>
        public TransactionEventArgs(TransactionTypeName status, Object applicationID, string tableHoldingApplicationID, string propagateTo, string CalledFrom, string propagateMethodName, Object[] propagateMethodParams, IDbTransaction theDbTransaction)
        {
            this.PropagateMethodName = propagateMethodName;
            this.PropagateMethodParams = propagateMethodParams;
            this.TableHoldingApplicationID = tableHoldingApplicationID;
            this.ApplicationID = applicationID;
            iDbTransaction = theDbTransaction;
            this.TransactionType = status;
            this.PropagateTo = propagateTo;
            this.CalledFrom = CalledFrom;
        }

        #region "Defines the Transaction Type"

        /// <summary>
        /// Every constructor takes a status, so TransactionType is always set once the object is
        /// built.
        /// </summary>
        public enum TransactionTypeName
        {
            Commited,
            RolledBack
        }

        public TransactionTypeName TransactionType;

        #endregion
    }
}
