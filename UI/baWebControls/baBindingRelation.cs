/*
 * Connects a master binding manager to a detail binding manager and binds both in order. Bind
 * picks a relation handler from Relation, lets it prepare the master manager, binds master then
 * detail, and raises Binded. A later DataBind asks that handler to refresh the relation's
 * transaction state. baGenericRelation is the base for those handlers, with a helper that clears
 * and refetches a manager's data and two hooks that do nothing by default.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Framework.baInterfaces;
using Framework.Lib;


namespace Framework.UI.baWebControls
{
  [ToolboxData("<{0}:baBindingRelation runat=server></{0}:baBindingRelation>")]
  public class baBindingRelation : Control, IBindingRelation, IBindable
	{
    #region Atributos y Propiedades
    private IBindingManager oDetailBindingManager; // <--> "Child" (e.g. DataGrid)
    private object oDetailForeignKey;

    private IBindingManager oMasterBindingManager;   // <--> "Parent" (e.g. TextBox)
    private object oMasterPrimaryKey;

    private RelationKind oRelation;

    public IBindingManager DetailBindingManager 
    {
      get { return (oDetailBindingManager); }
      set { oDetailBindingManager = value; }
    }
    public object DetailForeignKey 
    {
      get { return (oDetailForeignKey); }
      set { oDetailForeignKey = value; }
    }
    public IBindingManager MasterBindingManager 
    {
      get { return (oMasterBindingManager); }
      set { oMasterBindingManager = value; }
    }
    public object MasterPrimaryKey 
    {
      get { return (oMasterPrimaryKey); }
      set { oMasterPrimaryKey = value; }
    }

    public RelationKind Relation 
    {
      get { return (oRelation); }
      set
			{
				try
				{
					// Assigning the value already held raises no RelationChanged.
					if (oRelation != value)
					{
						oRelation = value;
						this.OnRelationChanged(this, new EventArgs());
					}
				}
				catch(Exception err) {
					throw new baException(err, MethodBase.GetCurrentMethod());
				}
			}
    }

    public override void DataBind()
    {
      base.DataBind();

      //necesario para que el enlace entre masterbinding y detailbinding se actualice en los botones de navegación
      if (oGenericRelation !=null)
        oGenericRelation.SetRelationTransactionState();
    }

    #endregion

    #region Eventos
    public event EventHandler RelationChanged; 
	  protected void OnRelationChanged(object sender, EventArgs e)
	  {
		  if (RelationChanged != null)
			  RelationChanged(sender, e);
	  }
	  /// <summary>
	  /// Binds the relation and all its collection
	  /// </summary>
	  public void Bind()
	  {
      // MasterDetail and Lookup each get a new handler; any other value leaves oGenericRelation as
      // it was, null on the first call or the handler from an earlier Bind.
      switch(this.Relation)
      {
        case RelationKind.MasterDetail:
          
          oGenericRelation = new baMasterDetailRelation(this);
          break;
        case RelationKind.Lookup:
          oGenericRelation = new baLookupRelation(this);
          break;
      }

      if (oGenericRelation != null)
      {
        oGenericRelation.BindMasterBindingManager();
      }

      // Both managers must be assigned before Bind; master is bound before detail, after the
      // handler has prepared the master.
      this.MasterBindingManager.Bind();
      this.DetailBindingManager.Bind();

		  // Binded fires only after both managers have bound.
		  this.OnBinded(this, new EventArgs());
	  }
    public event EventHandler Binded; 
    protected void OnBinded(object sender, EventArgs e)
    {
      if (Binded != null)
        Binded(sender, e);
    }

  	protected override void Render(HtmlTextWriter writer) {
      if (DesignMode)
        writer.Write("<b>Relation:</b>" + ID);
      else
        base.Render (writer);
    }    
    #endregion

    #region Manejadores de Relaciones
    /// <summary>
    /// Stays null until Bind meets a known Relation, so DataBind before that skips the state
    /// refresh.
    /// </summary>
    baGenericRelation oGenericRelation = null;

    #endregion    

  }

  #region Manejadores de relaciones
  public abstract class baGenericRelation
  {
    protected baBindingRelation bindingRelation;

    public baGenericRelation(baBindingRelation bindingRelation)
    {
      this.bindingRelation = bindingRelation;
    }


    public void FetchData(IBindingManager bManager)
    {
      try
      {
        if (bManager!=null)
        {
          // The datasource is emptied before the fetch; a null manager is skipped without error.
          bManager.ClearDatasource();
          bManager.DoFetchData();
        }
      }
      catch(Exception err) {
        throw new baException(err, MethodBase.GetCurrentMethod());
      }
    }
  
    /// <summary>
    /// Both hooks are empty here, so a handler that overrides neither adds nothing to Bind or
    /// DataBind.
    /// </summary>
    public virtual void BindMasterBindingManager()
    {
    }

    public virtual void SetRelationTransactionState()
    {

    }
  }

  #endregion

}
