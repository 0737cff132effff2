/*
 * Shows a binding manager's data in a grid and keeps the selected row in step with the manager's
 * current record. During OnInit, a non-empty DataSourceID is resolved to a page control that
 * becomes the BindingManager. That clears the ID and binds the grid to the manager's data source
 * instead. After each data binding, the manager's transaction state is copied into
 * TransactionState, whose setter selects the row whose key matches the manager's ValueField value.
 * A click on a row posts back a Select command, and the resulting selection change calls Find on
 * the manager. Behaviour decides whether a TransactionStateCtrl receives the manager's state
 * changes.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

using Framework.baInterfaces;
using Framework.Lib;
using Framework.UI.baController;

namespace Framework.UI.baWebControls
{
    [DefaultProperty("DataSource")]
    [ToolboxData("<{0}:baGrid runat=server></{0}:baGrid>")]
    public class baGrid : GridView, IGrid, IState
    {
        /// <summary>
        /// Null while Behaviour is None; set together with oBehaviour by the Behaviour setter.
        /// </summary>
        private TransactionStateCtrl stateMachineCtrl = null;
        private ComponentUsage oBehaviour = ComponentUsage.None;	

        /// <summary>
        /// Looks the ID up with Page.FindControl, and the cast throws if the control found is not a
        /// baBindingManager. If no control has that ID, BindingManager is set to null and the ID is
        /// left in place. Running this before base.OnInit means the base initialization already
        /// sees the manager's DataSource.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (this.DataSourceID != null && this.DataSourceID != "")
                BindingManager = (baBindingManager)this.Page.FindControl(this.DataSourceID);

            base.OnInit(e);
        }

        public bool Focus()
        {
            try
            {
                base.Focus();
                return true;
            }
            catch
            {
                return false; 
            }
        }

        private IBindingManager oBindingManager;
        /// <summary>
        /// Returns and stores the same value as the base property; only the designer label reads
        /// BindingManager.
        /// </summary>
        [DisplayName("BindingManager")]
        public override string DataSourceID
        {
            get
            {
                return base.DataSourceID;
            }
            set
            {
                base.DataSourceID = value;
            }
        }

        /// <summary>
        /// In design mode the assignment is ignored entirely. Otherwise DataSourceID is cleared
        /// before DataSource is set, because a data-bound control does not accept both. The event
        /// subscription moves from the old manager to the new one.
        /// </summary>
        [Browsable(false)]
        [AttributeProvider(typeof(baBindingManager))]
        public IBindingManager BindingManager
        {
            get { return oBindingManager; }
            set
            {
                try
                {
                    if (!this.DesignMode)
                    {
                        if (oBindingManager != null)
                            oBindingManager.TransactionStateChanged -= new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
                        oBindingManager = value;
                        if (value == null)
                            this.DataSource = null;
                        else
                        {
                            this.DataSourceID = null;
                            this.DataSource = value.DataSource;
                            oBindingManager.TransactionStateChanged +=
                                new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Passes only the target state to the controller; nothing happens when Behaviour is None.
        /// </summary>
        private void oBindingManager_TransactionStateChanged(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
        {
            try
            {
                if (stateMachineCtrl != null)
                    stateMachineCtrl.SetTransactionStateState(Will.TransactionState);
            }
            catch (Exception e)
            {
                throw new baException(e, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Replaces the controller on each assignment; ComponentUsage.None drops it, so state
        /// changes are no longer forwarded.
        /// </summary>
        public ComponentUsage Behaviour
        {
            get { return oBehaviour; }
            set
            {
                try
                {
                    if (value == ComponentUsage.None)
                        stateMachineCtrl = null;
                    else
                        stateMachineCtrl = TransactionStateCtrl.GetTransactionStateCtrl(this, value);

                    oBehaviour = value;
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// SelectedValue is the data key of the chosen row, taken from the single key column set
        /// through ValueField. The manager moves to that key before subscribers of the base event
        /// run.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            try
            {
                if (BindingManager != null)
                {
                    BindingManager.Find(SelectedValue);
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, MethodBase.GetCurrentMethod());
            }
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// Runs after the base so rows exist before the TransactionState setter selects one.
        /// </summary>
        protected override void OnDataBound(EventArgs e)
        {
            base.OnDataBound(e);
            try
            {
                if (BindingManager != null)
                    TransactionState = BindingManager.TransactionState;
            }
            catch (Exception ex)
            {
                throw new baException(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Header and footer rows report DataItemIndex -1 and get no script. Each data row gets a
        /// postback reference carrying "Select$" and its row index, for example "Select$3" for the
        /// fourth row, which the grid treats as a select command. That leads to
        /// OnSelectedIndexChanged and the manager's Find. Reading Enabled here also refreshes the
        /// background style.
        /// </summary>
        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            base.OnRowDataBound(e);

            if (Enabled)
            {
                if (e.Row.DataItemIndex == -1)
                    return;
                ClientScriptManager cs = Page.ClientScript;

                e.Row.Attributes.Add("onMouseOver", "this.style.cursor='hand';");
                e.Row.Attributes.Add("onclick", cs.GetPostBackEventReference(this, "Select$" + e.Row.RowIndex.ToString()));
            }
        }

        [Bindable(true),
                	Category("Appearance"),
                	DefaultValue(""),
                    Description("In order to set the location:\r\n - Right click on control and select Style...r\n - In Style Builder dialog box, go to Position and set Position mode to Absolutely reposition")]
        public System.Drawing.Point Location
        {
            // Parses the inline LEFT and TOP, for example "15px" gives 15. A missing entry or text
            // that is not an integer becomes a plain Exception asking for absolute positioning.
            get
            {
                try
                {
                    return new System.Drawing.Point(int.Parse(Style["LEFT"].Replace("px", "")),
                    int.Parse(Style["TOP"].Replace("px", "")));
                }
                catch
                {
                    throw new Exception("Control should be in absolute positioning style");
                }
            }
            // Writes both coordinates as pixel strings, for example X = 15 becomes "15px".
            set
            {
                try
                {
                    this.Style["LEFT"] = value.X.ToString() + "px";
                    this.Style["TOP"] = value.Y.ToString() + "px";
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Needs DataSource to be a DataTable with a primary key, because Rows.Find searches by
        /// that key. The result is the row's position in the table's Rows collection, which
        /// TransactionState assigns to SelectedIndex. Without a manager it returns -1.
        /// </summary>
        private int RowIndex(object rowID)
        {
            if (oBindingManager != null)
                return ((DataTable)DataSource).Rows.IndexOf(((DataTable)DataSource).Rows.Find(rowID));
            else
                return -1;
        }

        public TransactionStateKind TransactionState
        {
            // Defaults to Browsing when view state is empty.
            get { return ViewState["oTransactionState"] == null ? TransactionStateKind.Browsing : (TransactionStateKind)ViewState["oTransactionState"]; }
            set
            {
                try
                {

                    if (BindingManager != null)
                    {
                        switch (value)
                        {
                            // Editing leaves the current selection untouched.
                            case TransactionStateKind.Editing:
                                break; 

                            case TransactionStateKind.Default:
                            case TransactionStateKind.Adding:
                            case TransactionStateKind.Browsing:
                            case TransactionStateKind.AddCancelling:
                            case TransactionStateKind.Deleting:
                            case TransactionStateKind.EditCancelling:
                            case TransactionStateKind.BeginningEdit:
                            case TransactionStateKind.BeginningAdd:
                            case TransactionStateKind.EndingEdit:
                                // Every other listed state reselects the row holding the manager's
                                // current key value; when that value is null the selection stays
                                // as it was.
                                if (this.BindingManager[ValueField] != null)
                                {
                                    this.SelectedIndex = RowIndex(this.BindingManager[ValueField]);
                                }
                                break; 
                        }
                    }
                    // Stored in view state whether or not a manager is attached.
                    ViewState["oTransactionState"] = value;
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }
        }
        [Bindable(true),
                	Category("Appearance"),
                	DefaultValue("")]
        public System.Windows.Forms.Cursor Cursor
        {
            // Maps only an inline cursor of "hand" to Hand; everything else reads as Default.
            get
            {
                switch (Style["cursor"])
                {
                    case "hand":
                        return Cursors.Hand;
                }
                return Cursors.Default;
            }
            // Acts only on Hand and Default; other cursors change nothing.
            set
            {
                try
                {
                    if (value == System.Windows.Forms.Cursors.Hand)
                    {
                        Style["cursor"] = "hand";
                    }
                    if (value == System.Windows.Forms.Cursors.Default)
                    {
                        Style.Remove("cursor");
                    }
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }
        }


        public override bool Enabled
        {
            // Each read syncs the style with the state: disabled adds a buttonface background, and
            // enabled removes background-color. OnRowDataBound reads it once per row.
            get
            {
                try
                {
                    if (base.Enabled)
                        Style.Remove("background-color");
                    else
                        Style.Add("background-color", "buttonface");
                    return base.Enabled;
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }

            set
            {
                base.Enabled = value;
            }
        }
        /// <summary>
        /// Uses the first data key name, so reading it before any key is set fails on the empty
        /// array. Setting it replaces all key names with just this one, which is also the column
        /// that TransactionState and SelectedValue rely on.
        /// </summary>
        public string ValueField
        {
            get { return this.DataKeyNames[0]; }
            set { this.DataKeyNames = new string[] { value }; }
        }

        /// <summary>
        /// Held only in a field, not in view state, so it starts as null on every request.
        /// </summary>
        private string text;
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
    
    }
}
