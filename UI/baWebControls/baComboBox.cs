/*
 * Binds a drop-down list to a binding manager so that the list's selection and the manager's
 * current record follow each other. Setting BindingManager hands the manager's data source to the
 * list and subscribes to its transaction-state event. DataBind then fills the items and copies the
 * manager's state into TransactionState, whose setter picks the matching item. Going the other
 * way, a user selection calls Find on the manager before the base event fires. Behaviour decides
 * whether a TransactionStateCtrl receives the manager's state changes, and the last
 * TransactionState is kept in view state between postbacks.
 */
using System;
using System.Reflection;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Framework.baInterfaces;
using Framework.Lib;
using Framework.UI.baController;

namespace Framework.UI.baWebControls
{
    [DefaultProperty("ListItems")]
    [ToolboxData("<{0}:baComboBox runat=server></{0}:baComboBox>")]
    public class baComboBox : DropDownList, IComboBox, IState
    {
        /// <summary>
        /// Wraps the list's own Items, so anything added through ListItems lands directly in the
        /// rendered drop-down.
        /// </summary>
        public baComboBox()
			
        {
            listCollection = new baWebListCollection(this.Items);
        }		

        baWebListCollection listCollection;
        public baListCollection ListItems
        {
            get { return listCollection; }
        }

        /// <summary>
        /// Reports failure as false instead of throwing, so callers can try to focus without
        /// guarding the call.
        /// </summary>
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

        /// <summary>
        /// Maps onto the standard DataTextField, so the base data binding uses the same column for
        /// item text.
        /// </summary>
        public string TextField
        {
            get { return this.DataTextField; }
            set { this.DataTextField = value; }
        }

        /// <summary>
        /// Maps onto DataValueField, which is also the column read from the manager when
        /// TransactionState selects an item.
        /// </summary>
        public string ValueField
        {
            get { return this.DataValueField; }
            set { this.DataValueField = value; }
        }

        private IBindingManager oBindingManager;
        /// <summary>
        /// Unsubscribes from the previous manager before replacing it, so a swapped-out manager no
        /// longer drives this control. Assigning only sets DataSource, and items appear after
        /// DataBind is called. Errors are rethrown as baException tagged with the setter method.
        /// </summary>
        public IBindingManager BindingManager
        {
            get { return oBindingManager; }
            set
            {
                try
                {
                    if (oBindingManager != null)
                        oBindingManager.TransactionStateChanged -= new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
                    oBindingManager = value;
                    if (value == null)
                        this.DataSource = null;
                    else
                    {
                        this.DataSource = value.DataSource;
                        oBindingManager.TransactionStateChanged +=
                            new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
                    }
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod()); ;
                }
            }
        }

        /// <summary>
        /// Forwards only the target state (Will) to the state controller; with Behaviour set to
        /// None there is no controller and the event is ignored.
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
        /// Null whenever Behaviour is None; otherwise holds the controller obtained for this
        /// control and usage.
        /// </summary>
        TransactionStateCtrl stateMachineCtrl = null;
        private ComponentUsage oBehaviour = ComponentUsage.None;
        /// <summary>
        /// Changing Behaviour replaces the controller, so the new usage takes effect from the next
        /// state change raised by the manager.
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
        /// Reads back null when nothing is stored, otherwise the string form of the stored value.
        /// </summary>
        private string SelectedValueVS
        {
            get
            {
                if (ViewState["SelectedValueVS"] == null)
                    return null;
                else
                    return ViewState["SelectedValueVS"].ToString();
            }
            set
            {
                ViewState["SelectedValueVS"] = value;
            }
        }

        /// <summary>
        /// Moves the manager to the record whose key equals the selected value before calling the
        /// base, so SelectedIndexChanged subscribers already see the manager on the chosen record.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            try
            {
                if (BindingManager != null)
                {
                    BindingManager.Find(this.SelectedValue);
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, MethodBase.GetCurrentMethod());
            }
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// The base binding must run first so the items exist; the TransactionState setter then
        /// selects the item matching the manager's current value.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            try
            {
                if (BindingManager != null)
                {
                    TransactionState = BindingManager.TransactionState;  
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, MethodBase.GetCurrentMethod());
            }        
        }

        [DefaultValue(""),
            Bindable(true),
            Description("In order to set the location:\r\n - Right click on control and select Style...r\n - In Style Builder dialog box, go to Position and set Position mode to Absolutely reposition"),
            Category("Appearance")
        ]
        public System.Drawing.Point Location
        {
            // Reads LEFT and TOP from the inline style, for example "120px" and "40px" give (120,
            // 40). A missing entry or a non-numeric value ends in a plain Exception asking for
            // absolute positioning.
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
            // Writes both coordinates as pixel strings, for example (120, 40) gives "120px" and
            // "40px"; no position mode is written here.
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

        public TransactionStateKind TransactionState
        {
            // Falls back to Browsing when view state holds no value yet, as on the first request.
            get { return ViewState["oTransactionState"] == null ? TransactionStateKind.Browsing : (TransactionStateKind)ViewState["oTransactionState"]; }
            // The list changes only while a manager is attached; the state itself is stored either
            // way.
            set
            {
                try
                {
                    if (BindingManager != null)
                    {
                        switch (value)
                        {
                            case TransactionStateKind.Editing:
                                // Entering Editing appends a blank item with value "-1" and
                                // selects it; each such assignment appends one more.
                                Items.Add(new ListItem("", "-1"));
                                SelectedValue = "-1";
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
                                // Selects the manager's current value only when an item with that
                                // value exists, since assigning an unknown SelectedValue makes the
                                // list throw.
                                if (BindingManager[ValueField] != null && Items.FindByValue( BindingManager[ValueField].ToString())!=null)
                                {
                                    SelectedValue = BindingManager[ValueField].ToString();
                                }
                                break;
                        }
                    }
                    // Saved in view state so the state survives the postback and is what the
                    // getter returns.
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
            // Only an inline cursor of "hand" maps back to Hand; any other value, or none, reads
            // as Default.
            get
            {
                switch (Style["cursor"])
                {
                    case "hand":
                        return Cursors.Hand;
                }
                return Cursors.Default;
            }
            // Handles only Hand and Default; any other cursor leaves the style as it was.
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
            // Reading Enabled also updates the style. A disabled control gets a buttonface
            // background, and an enabled one has its background-color entry removed, so the look
            // matches each time the value is read.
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
    }
}
