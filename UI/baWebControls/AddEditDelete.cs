/*
 * Renders a four-button add, edit, delete and confirm bar and mirrors a binding manager's
 * transaction state. CreateChildControls builds the buttons and routes each button click to a
 * public event that carries the current TransactionState. It also builds an AddEditDelCtrl from
 * this control and that state. The transaction state lives in ViewState so it survives postbacks.
 * Whenever the assigned BindingManager raises TransactionStateChanged, the new state is stored and
 * re-raised as this control's own TransactionStateChanged. Exceptions in most members are
 * rewrapped in baException together with the failing method.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Framework.baInterfaces;
using Framework.Lib;
using Framework.UI.baController;

namespace Framework.UI.baWebControls
{
	/// <summary>
	/// Control de botoneras add edit delete.
	/// 
	/// Controla los estádos de los botones en función del comportamiento del BindingManager
	/// </summary>
  [DefaultProperty("Text")]
  [ToolboxData("<{0}:AddEditDelete runat=server></{0}:AddEditDelete>")]
  public class AddEditDelete : WebControl, INamingContainer, IAddEditDelete
	{
    #region Atributos y propiedades
    /// <summary>
    /// Null until CreateChildControls runs; the button properties return whatever these hold at
    /// that moment.
    /// </summary>
    private baButton baAddButton;
    private baButton baEditButton;
    private baButton baDeleteButton;
    private baButton baConfirmButton;

    /// <summary>
    /// Built in CreateChildControls and exposed untyped through Controller.
    /// </summary>
    private AddEditDelCtrl addEditDelCtrl;
    /// <summary>
    /// Cached copies refreshed by each get or set of TransactionState and OldTransactionState;
    /// ViewState holds the values that persist across postbacks.
    /// </summary>
    private TransactionStateKind oTransactionState; 
    private TransactionStateKind oOldTransactionState; 
    private IBindingManager oBindingManager;

    public event AddEditDelEventHandler AddClick;
    public event AddEditDelEventHandler ConfirmClick;
    public event AddEditDelEventHandler DeleteClick;
    public event AddEditDelEventHandler EditClick;
    /// <summary>
    /// Raised from oBindingManager_TransactionStateChanged with the new state, both when the
    /// binding manager reports a change and once during CreateChildControls.
    /// </summary>
    public event AddEditDelEventHandler TransactionStateChanged;
    
    /// <summary>
    /// Crea los controles dinámicos de los botones
    /// </summary>
    protected override void CreateChildControls()
    {
      try
      {
        base.CreateChildControls();

        // Fixed IDs keep each button's name the same on every request inside this naming
        // container, so a postback click is routed back to the recreated button and its Click
        // handler.
        baConfirmButton = new baButton();
				baConfirmButton.ID = "ConfirmButton";
        baConfirmButton.Cursor = System.Windows.Forms.Cursors.Hand;

        baDeleteButton = new baButton();
				baDeleteButton.ID = "DeleteButton";
        baDeleteButton.Cursor = System.Windows.Forms.Cursors.Hand;

        baEditButton = new baButton();
				baEditButton.ID = "EditButton";
        baEditButton.Cursor = System.Windows.Forms.Cursors.Hand;

				baAddButton = new baButton();
				baAddButton.ID = "AddButton";
        baAddButton.Cursor = System.Windows.Forms.Cursors.Hand;
        
				// Each handler only forwards to the matching public event; no state changes here.
				baAddButton.Click += new System.EventHandler(this.AddButton_Click);
				baEditButton.Click += new System.EventHandler(this.EditButton_Click);
				baDeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
				baConfirmButton.Click += new System.EventHandler(this.ConfirmButton_Click);

        this.Controls.Add (baAddButton);
				this.Controls.Add (baEditButton);
				this.Controls.Add (baDeleteButton);
				this.Controls.Add (baConfirmButton);

        // Receives the state read from ViewState at this point, which is Unconnected on a first
        // request.
        addEditDelCtrl = new AddEditDelCtrl(this, this.TransactionState);
        
        // Replays the stored state: Was comes from OldTransactionState and Will from
        // TransactionState. TransactionState is therefore rewritten with its own value, and
        // subscribers of TransactionStateChanged get the current state with this control as
        // sender.
        this.oBindingManager_TransactionStateChanged(this, new TransactionStateChangeArgs(this.OldTransactionState), new TransactionStateChangeArgs(this.TransactionState));
      }
      catch(Exception err) {
        throw new baException(err, MethodBase.GetCurrentMethod());
      }
    }
    
    protected override void OnPreRender(System.EventArgs e)
    {
      try
      {
        // Every button gets the same 83 by 23 size, set before base.OnPreRender runs.
        baConfirmButton.Width = 83;
        baConfirmButton.Height = 23;

        baDeleteButton.Width = 83;
        baDeleteButton.Height = 23;

        baEditButton.Width = 83;
        baEditButton.Height = 23;

        baAddButton.Width = 83;
        baAddButton.Height = 23;

        base.OnPreRender(e);
      }
      catch(Exception err) {
        throw new baException(err, MethodBase.GetCurrentMethod());
      }
    }

    /// <summary>
    /// Botón de añadir
    /// </summary>
    public IButton AddButton
		{
			get { return (this.baAddButton); }
		}

    /// <summary>
    /// Botón de confirmar
    /// </summary>
    public IButton ConfirmButton
		{
			get { return (this.baConfirmButton); }
		}
    /// <summary>
    /// Botón de borrar
    /// </summary>
    public IButton DeleteButton
		{
			get { return (this.baDeleteButton); }
		}
    /// <summary>
    /// Botón de modificar
    /// </summary>
    public IButton EditButton
		{
			get { return (this.baEditButton); }
		}

    /// <summary>
    /// Estado de la transacción
    /// </summary>
    public TransactionStateKind TransactionState
    {
      get { 
        try {
          // No stored value yields Unconnected, e.g. on the first request before any state change.
          if (ViewState["TransactionState"] == null)
            return (TransactionStateKind.Unconnected);
          
          oTransactionState = (TransactionStateKind)ViewState["TransactionState"];
          return (oTransactionState);
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
      set { 
        try {
          // Writing to ViewState is what carries the state to the next postback; the field alone
          // would be lost with the control instance.
          ViewState ["TransactionState"] = value;
          oTransactionState = value;
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
			}
		}
    /// <summary>
    /// Estado anterior de la transacción
    /// </summary>
    public TransactionStateKind OldTransactionState
    {
      get { 
        try {
          // Same default as TransactionState: Unconnected when nothing was stored.
          if (ViewState["OldTransactionState"] == null)
            return (TransactionStateKind.Unconnected);

          oOldTransactionState = (TransactionStateKind)ViewState["OldTransactionState"];
          return (oOldTransactionState);
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
      set { 
        try {
          ViewState ["OldTransactionState"] = value;
          oOldTransactionState = value;
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
		}

    private void AddButton_Click(object sender, System.EventArgs e) 
    {
      // The event args get a copy of TransactionState taken before any subscriber runs.
      if (AddClick != null) 
        AddClick (sender, new AddEditDelEventArgs(this.TransactionState));				
    }

    private void EditButton_Click(object sender, System.EventArgs e) 
    {
      if (EditClick != null) 
        EditClick(sender, new AddEditDelEventArgs(this.TransactionState));				
    }

    private void DeleteButton_Click(object sender, System.EventArgs e) 
    {
      if (DeleteClick != null) 
      {
        DeleteClick (sender, new AddEditDelEventArgs(this.TransactionState));
      }
    }

    private void ConfirmButton_Click(object sender, System.EventArgs e) 
    {
      if (ConfirmClick != null)
      {
        ConfirmClick (sender, new AddEditDelEventArgs(this.TransactionState));
      }
    }    

    /// <summary>
    /// Posición del control
    /// </summary>
		[Category("Appearance"), Bindable(true), DefaultValue("")]
		public Point Location 
    {
      get 
      {
        try
        {
          // Needs LEFT and TOP style values such as "120px", which become 120; a missing key or a
          // non-numeric value throws, wrapped in baException.
          return (new Point(Convert.ToInt32(Style["LEFT"].Replace("px","")), Convert.ToInt32(Style["TOP"].Replace("px",""))));
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
      set
      {
       try
       {
          // Stores pixel strings, e.g. Point(10, 20) gives LEFT "10px" and TOP "20px", the format
          // the getter parses back.
          Style["LEFT"] = value.X.ToString() + "px";
          Style["TOP"] = value.Y.ToString() + "px";
       }
       catch(Exception err) {
         throw new baException(err, MethodBase.GetCurrentMethod());
       }
      }
    }

    /// <summary>
    /// Controlador que ejecuta las transiciones
    /// </summary>
    public object Controller
    {
      // Null until CreateChildControls has run.
      get { return (addEditDelCtrl); }
    }

    /// <summary>
    /// Administrador de navegación
    /// </summary>
    public IBindingManager BindingManager 
    {
      get
      {
        return (oBindingManager);
      }
      set 
      {
        try
        {
          // Unsubscribing the old manager first leaves only the current manager able to change
          // this control's state; assigning the same manager again just detaches and reattaches
          // the handler.
          if (oBindingManager != null)
            oBindingManager.TransactionStateChanged -= new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
          oBindingManager = value;
          if (oBindingManager != null) {
            oBindingManager.TransactionStateChanged += new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
          }
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
    }

    /// <summary>
    /// Controla las transiciones del Binding Manager
    /// </summary>
    private void oBindingManager_TransactionStateChanged(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
    {
      try
      {
        // Only the Will state is kept; Was is not used here.
        this.TransactionState = Will.TransactionState;
        if (TransactionStateChanged != null) 
          TransactionStateChanged(sender, new AddEditDelEventArgs(Will.TransactionState));
      }
      catch(Exception err) {
        throw new baException(err, MethodBase.GetCurrentMethod());
      }
    }    
    #endregion 

    
    protected override void Render(HtmlTextWriter writer) {
      // At design time only a bold label with the ID is drawn instead of the buttons.
      if (this.DesignMode)
        writer.Write("<b>AddEditDelete:</b>" + ID);
      else
        base.Render(writer);
    }

  }
}
