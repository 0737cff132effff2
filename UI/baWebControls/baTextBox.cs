/*
 * Links a text box to one field of a binding manager in both directions. DataBind copies the
 * manager's transaction state into TransactionState, whose setter loads the field named by
 * TextField into Text. When the posted text changes, OnTextChanged writes Text back into that
 * field before the base event fires. Assigning BindingManager only moves the transaction-state
 * subscription, and Behaviour decides whether a TransactionStateCtrl receives those state changes.
 * The remaining members translate WinForms-style size, position and cursor values into inline
 * style and unit settings.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;      

using Framework.baInterfaces;
using Framework.Lib;
using Framework.UI.baController;


namespace Framework.UI.baWebControls
{
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:baTextBox runat=server></{0}:baTextBox>")]
    public class baTextBox : System.Web.UI.WebControls.TextBox, ITextBox, IState
    {
        /// <summary>
        /// Null means no field has been named; the TextField getter also turns an empty string into
        /// null.
        /// </summary>
        private string sTextField = null;

        private IBindingManager oBindingManager;

        /// <summary>
        /// Returns false instead of throwing when focusing fails.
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
        /// No DataSource is set here, because the text comes only from TransactionState. The old
        /// manager is unsubscribed before the new one is stored.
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
                    if (oBindingManager != null)
                        oBindingManager.TransactionStateChanged +=
                            new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod()); ;
                }
            }
        }

        /// <summary>
        /// Hands the target state to the controller, if Behaviour created one.
        /// </summary>
        private void oBindingManager_TransactionStateChanged(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
        {
            if (stateMachineCtrl != null)
                stateMachineCtrl.SetTransactionStateState(Will.TransactionState);
        }

        string ControlName;

        /// <summary>
        /// An empty string is normalized to null on read, so "" and null mean the same to callers.
        /// </summary>
        public string TextField
        {
            get 
            {
                if (sTextField != null)
                {
                    if (sTextField == "")
                        sTextField = null;
                }
                return sTextField;
                
            }
            set { sTextField = value; }
        }

        /// <summary>
        /// Runs the base binding first, then applies the manager's current state, which reloads
        /// Text from the bound field; without a manager only the base binding runs.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            if (BindingManager != null)
                TransactionState = BindingManager.TransactionState;
        }
        /// <summary>
        /// This int property hides the base TabIndex: it always reads 0 and discards any value
        /// assigned through it.
        /// </summary>
        public int TabIndex
        {
            get { return 0; }
            set { ;/* control does not support tab order.*/ }
        }

        /// <summary>
        /// Converts the unit values to whole numbers, so a width of 150.6 reads as 150, and an
        /// unset width or height reads as 0. When assigned, integers convert to pixel units.
        /// </summary>
        public System.Drawing.Size Size
        {
            get
            {
                return new Size((int)this.Width.Value, (int)this.Height.Value);
            }
            set
            {
                try
                {
                    this.Width = value.Width;
                    this.Height = value.Height;
                }
                catch (Exception e)
                {
                    throw new baException(e, MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Held only in a plain field, not in view state.
        /// </summary>
        public string Name
        {
            get { return ControlName; }
            set { ControlName = value; }
        }

        [Bindable(true),
            Description("In order to set the location:\r\n - Right click on control and select Style...r\n - In Style Builder dialog box, go to Position and set Position mode to Absolutely reposition"),
            Category("Appearance"),
            DefaultValue("")
        ]
        public System.Drawing.Point Location
        {
            // Parses the inline LEFT and TOP styles after stripping "px". If either is missing or
            // is not an integer, a plain Exception asks for absolute positioning.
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
            // Stores each coordinate as a pixel string, for example X = 30 becomes "30px".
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
        /// Pushes the posted text into the bound field before the base raises TextChanged, so
        /// handlers already see the manager updated.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                if (BindingManager != null)
                {
                    BindingManager[TextField] = Text;
                }
            }
            catch (Exception ex)
            {
                throw new baException(ex, MethodBase.GetCurrentMethod());
            }
            base.OnTextChanged(e);
        }

        #region IState Members

        /// <summary>
        /// Stays null while Behaviour is None.
        /// </summary>
        TransactionStateCtrl stateMachineCtrl = null;

        private ComponentUsage oBehaviour = ComponentUsage.None;
        /// <summary>
        /// Each assignment replaces the controller for the given usage; None removes it.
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

        [Bindable(true),
                    	Category("Appearance"),
                    	DefaultValue("")]
        public System.Windows.Forms.Cursor Cursor
        {
            // Only an inline "hand" cursor reads back as Hand.
            get
            {
                switch (Style["cursor"])
                {
                    case "hand":
                        return Cursors.Hand;
                }
                return Cursors.Default;
            }
            // Cursors other than Hand and Default leave the style unchanged.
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

        /// <summary>
        /// Kept in a field rather than view state, so it is Browsing again at the start of each
        /// request until DataBind or a caller sets it.
        /// </summary>
        private TransactionStateKind oTransactionState = TransactionStateKind.Browsing;

        public TransactionStateKind TransactionState
        {
            get { return oTransactionState; }
            // Each listed state reloads Text from the bound field and shows an empty box when the
            // manager holds null. Without a manager, only the stored state changes.
            set
            {
                if (BindingManager != null)
                {
                    try
                    {
                        switch (value)
                        {
                            case TransactionStateKind.Default:
                            case TransactionStateKind.Editing:
                            case TransactionStateKind.Adding:
                            case TransactionStateKind.Browsing:
                            case TransactionStateKind.AddCancelling:
                            case TransactionStateKind.Deleting:
                            case TransactionStateKind.EditCancelling:
                            case TransactionStateKind.BeginningEdit:
                            case TransactionStateKind.BeginningAdd:
                            case TransactionStateKind.EndingEdit:
                                if (BindingManager[TextField] == null)
                                {
                                    Text = "";
                                }
                                else
                                {
                                    Text = BindingManager[TextField].ToString();
                                }
                                break; 
                        }
                    }
                    catch (Exception e)
                    {
                        throw new baException(e, MethodBase.GetCurrentMethod());
                    }

                }
                oTransactionState = value;
            }
        }


        public override bool Enabled
        {

            // Reading the value also sets the style: a buttonface background when disabled, and no
            // background-color when enabled.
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
        #endregion
    }
}
