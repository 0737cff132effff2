using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

using Framework.baInterfaces;
using Framework.Lib;
using Framework.UI.baController;

namespace Framework.UI.baWebControls
{
  #region clases auxiliares para datasource jerarquico

  /// <summary>
  /// Datastore for Recursive TreeView
  /// </summary>
  internal class RecursiveTableDataSource : HierarchicalDataSourceControl
  {
    #region Datasource's atributes
    private System.Data.DataTable dt;
    private System.Data.DataRow ParentRow;

    private string textField;
    private string valueField;
    private string valueParentField;
    #endregion

    //Control view declaration:
    RecursiveTableDataSourceView view = null;
    /// <summary>
    /// Just for inheritance issues
    /// </summary>
    private RecursiveTableDataSource()
    {
    }

    /// <summary>
    /// Initializes a new instance RecursiveDataDataSource
    /// </summary>
    public RecursiveTableDataSource(System.Data.DataTable dt, System.Data.DataRow ParentRow, string valueField, string valueParentField, string textField)
    {
      this.ParentRow = ParentRow;
      this.dt = dt;
      this.textField = textField;
      this.valueField = valueField;
      this.valueParentField = valueParentField;
    }

    /// <summary>
    /// Returns the view associated with the data source control
    /// </summary>
    protected override HierarchicalDataSourceView GetHierarchicalView(string viewPath)
    {
      // The view is built on the first call and returned for every later viewPath.
      if (view == null)
      {
        view = new RecursiveTableDataSourceView(dt, viewPath, ParentRow, textField, valueField, valueParentField);
      }
      return view;
    }

    /// <summary>
    /// Create an instance of the data collection object
    /// </summary>
    protected override System.Web.UI.ControlCollection CreateControlCollection()
    {
      return new ControlCollection(this);
    }

  }

  /// <summary>
  /// Returns the Data to be shown on the RecursiveTreeView
  /// </summary>
  internal class RecursiveTableDataSourceView : HierarchicalDataSourceView
  {
    #region Data Source view attributes
    System.Data.DataTable dt;
    private string _viewPath;
    System.Data.DataRow ParentRow;

    string textField;
    string valueField;
    string valueParentField;
    #endregion

    /// <summary>
    /// Initializes a new instance of RecursiveDataViewDataSourceView
    /// </summary>
    public RecursiveTableDataSourceView(System.Data.DataTable dt, string viewPath, System.Data.DataRow ParentRow, string textField, string valueField, string valueParentField)
    {
      this.ParentRow = ParentRow;
      _viewPath = viewPath;
      this.dt = dt;
      this.textField = textField;
      this.valueField = valueField;
      this.valueParentField = valueParentField;
    }

    /// <summary>
    /// Construye un Enumerable de tipo RecursiveDataHierarchicalEnumerable
    /// </summary>
    public override IHierarchicalEnumerable Select()
    {
      RecursiveDataHierarchicalEnumerable en = new RecursiveDataHierarchicalEnumerable();
      // The tree always has exactly one top node, the root row, and the rest of the tree comes
      // from GetChildren.
      RecursiveDataHierarchyData hData = new RecursiveDataHierarchyData(ParentRow, textField, valueField, valueParentField);
      en.Add(hData);
      return en;
    }
  }

  /// <summary>
  /// Definimos nuestro propio enumerable para RecursiveTreeView
  /// </summary>
  internal class RecursiveDataHierarchicalEnumerable : System.Collections.ArrayList, IHierarchicalEnumerable
  {
    /// <summary>
    /// Nos permite anidar enumerables
    /// </summary>
    public RecursiveDataHierarchicalEnumerable()
    {
    }
    /// <summary>
    /// Obtiene HierarchyData
    /// </summary>
    public IHierarchyData GetHierarchyData(object enumeratedItem)
    {
      // Items that are not IHierarchyData give null.
      return (enumeratedItem as IHierarchyData);
    }
  }
  /// <summary>
  /// Define los datos disponibles: textField de cada DataRow y recorrido de enumerables
  /// </summary>
  internal class RecursiveDataHierarchyData : IHierarchyData
  {
    private System.Data.DataRow dr = null;
    private System.Data.DataRow CurrentRow;
    string textField;
    string valueField;
    string valueParentField;
    /// <summary>
    /// Initializes a new instance RecursiveDataHierarchyData
    /// </summary>
    public RecursiveDataHierarchyData(System.Data.DataRow dr, string textField, string valueField, string valueParentField)
    {
      this.dr = dr;
      this.CurrentRow = dr;
      this.textField = textField;
      this.valueField = valueField;
      this.valueParentField = valueParentField;
    }
    /// <summary>
    /// Devuelve el textField del DataRow almacenado en dr
    /// </summary>
    public override string ToString()
    {
      //En la llamada desde RecursiveTreeView(OnSelectedNodeChanged) al DataBinder.Eval, este evalua la fila si está detached y siempre
      //mira en la primera fila con estado DataRowVersion.Default, con lo que siempre escribe lo mismo para distintas filas
      if (dr.RowState == System.Data.DataRowState.Detached){
        return null;
      }
      else{
        return dr[textField].ToString();
      }
    }
    /// <summary>
    /// gets whether the DataRow has child rows
    /// </summary>
    public bool HasChildren
    {
      get
      {
        // The filter is built as "field=value" with the value unquoted, e.g. "ParentId=7". The
        // keys therefore have to be numeric for the expression to parse.
        System.Data.DataRow[] drCh = dr.Table.Select(valueParentField + "=" + dr[valueField]);
        if (drCh.Length == 0)
          return false;
        else
          return true;
      }
    }
    /// <summary>
    /// Gets the DataRow as the Item of this instance
    /// </summary>
    public object Item
    {
      get { return( CurrentRow ); }
    }
    /// <summary>
    /// gets the runtime type of the DataRow
    /// </summary>
    public string Type
    {
      get { return dr.GetType().ToString(); }
    }
    /// <summary>
    /// Constructs the enumerable to recursively extract the data
    /// </summary>
    public IHierarchicalEnumerable GetChildren() {
      RecursiveDataHierarchicalEnumerable en = new RecursiveDataHierarchicalEnumerable();
      // A child is any row whose ValueParentField equals this row's ValueField, and each child
      // gets its own hierarchy data so the tree can recurse.
      System.Data.DataRow[] drCh = dr.Table.Select(this.valueParentField + "=" + CurrentRow[this.valueField]);
      foreach(System.Data.DataRow childRow in drCh){
        en.Add(new RecursiveDataHierarchyData(childRow, textField, valueField, valueParentField));
      }
      return en;
    }
    /// <summary>
    /// Returns the parent data row of the DataRow
    /// </summary>
    public IHierarchyData GetParent()
    {
      // Rows.Find needs a primary key on the table. For the root, whose parent value is -1, no row
      // matches and null is returned.
      System.Data.DataRow parentRow = dr.Table.Rows.Find(dr[this.valueParentField]);
      if (parentRow == null)
        return null;
      else
        return (new RecursiveDataHierarchyData(parentRow, textField, valueField, valueParentField));
    }
    /// <summary>
    /// Gets a stored value of the DataRow 
    /// </summary>
    public string Path
    {
      get
      {
        if (dr[this.valueField] == null)
          return(null);
        // This value becomes the TreeNode's DataPath, which FindNodeByID and OnSelectedNodeChanged
        // compare against the bound ValueField.
        return(dr[this.valueField].ToString());
      }
    }
  }
  #endregion

  /// <summary>
  /// Tree view
  /// </summary>
  [ToolboxData("<{0}:baTreeView runat=server></{0}:baTreeView>")]
  [DefaultProperty("Focus")]
  public class baTreeView : System.Web.UI.WebControls.TreeView, ITreeView, IState
  {
    #region Atributos y Propiedades
    #region  Atributos y propiedades
    private RecursiveTableDataSource oTreeViewData  = null;
    private string textField;
    private string valueField;
    private string valueParentField;

    private ComponentUsage oBehaviour = ComponentUsage.NoBehaviour;
    private TransactionStateCtrl stateMachineCtrl = null;
    private IBindingManager oBindingManager = null;
      #endregion

    /// <summary>
    /// Define el comportamiento del control
    /// </summary>
    public ComponentUsage Behaviour
    {
      get
      {
        return(oBehaviour);
      }
      set
      {
        try
        {
          // NoBehaviour drops the state controller, so transaction state changes are ignored.
          if (value == ComponentUsage.NoBehaviour)
            this.stateMachineCtrl = null;
          else
            this.stateMachineCtrl = TransactionStateCtrl.GetTransactionStateCtrl(this, value);
          
          oBehaviour = value;
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
    }

    /// <summary>
    /// Captura el foco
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

    #region Id. engine props no usadas en el comportamiento

    #region Props Visuales no usadas por el RecursiveTreeView
    /// <summary>
    /// Posición del control
    /// </summary>
    [Description("In order to set the location:\r\n - Right click on control and select Style...r\n - In Style Builder dialog box, go to Position and set Position mode to Absolutely reposition"), Bindable(true), DefaultValue(""), Category("Appearance")]
        public Point Location {
      get {
        try {
          return (new Point(Convert.ToInt32(this.Style["LEFT"].Replace("px",""))
            , Convert.ToInt32(this.Style["TOP"].Replace("px",""))));
        }
        catch
        {
          throw new Exception("Control should be in absolute positioning style");
        }
      }
      set {
        try {
          this.Style["LEFT"] = value.X.ToString() + "px";
          this.Style["TOP"] = value.Y.ToString() + "px";
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
    }
    #endregion
    /// <summary>
    /// Binds the tree from tabla sistema
    /// </summary>
    /// <param name="value">binding manager que contiene la tabla de datos</param>
    private void Bind2DataSource(IBindingManager value)
    {
      // Binding happens only when the manager and all three field names are set; "" counts as not
      // set.
      if ((value != null) && (StringLib<object>.EmptyString2Null(ValueField)!=null) && (StringLib<object>.EmptyString2Null(ValueParentField)!=null) && (StringLib<object>.EmptyString2Null(TextField)!=null))
      {
        System.Data.DataRow[] foundedRows;
        System.Data.DataTable dtTemp = (System.Data.DataTable) value.DataSource;
        if ((dtTemp!=null) && (dtTemp.Rows.Count>0))
        {
          // The root is the first row whose parent field is -1. If no such row exists,
          // oTreeViewData keeps whatever source was built earlier.
          foundedRows = dtTemp.Select(ValueParentField + "=-1");
          if (foundedRows.Length > 0)
            oTreeViewData = new RecursiveTableDataSource(dtTemp, foundedRows[0], ValueField, ValueParentField, TextField);
        }
        // DataSource is assigned even when the table is empty or missing.
        this.DataSource = oTreeViewData;
      }
    }
    /// <summary>
    /// Dispara el evento Databound del web control
    /// </summary>
    /// <param name="e">En e, contiene la información de los eventos</param>
    protected override void OnDataBound(EventArgs e)
    {
      // The base runs first so the nodes exist before TransactionState selects the current row.
      base.OnDataBound(e);
      try
			{
        if (this.BindingManager != null)
          this.TransactionState = this.BindingManager.TransactionState;
			}
			catch(Exception err) {
				throw new baException(err, MethodBase.GetCurrentMethod());
			}
    }
    /// <summary>
    /// Se ejecuta cuando se ha cambiado el nodo seleccionado en el RecursiveTreeView, esto provoca que se haga find sobre los datos
    /// cargados en el BindingManager, el find se realiza por la PK del DataRow o en su defecto FIND en todos los campos de tipo string
    /// con el operador Like
    /// </summary>
    protected override void OnSelectedNodeChanged(EventArgs e)
    {
      //Mono lanza este evento también cuando TransactionState selecciona el nodo de la fila actual
      if ((this.SelectedNode != null) && (this.SelectedNode.DataPath != Convert.ToString(this.BindingManager[this.ValueField]))){
        //este find es a nivel de binding, no recibe la metainformación de relación => busca PK de el DataRow asociado(Item)
        this.BindingManager.Find(SelectedNode.DataPath);
      }

      // The base event is raised after the Find, so handlers see the manager already positioned on
      // the selected row. BindingManager must be set before any node can be selected.
      base.OnSelectedNodeChanged(e);
    }

    private TreeNode FoundedNode = null;
    /// <summary>
    /// Recurición de búsqueda de un nodo por su ValueField
    /// </summary>
    /// <param name="InNodes">Colección de nodos donde se busca</param>
    /// <param name="valueFieldID">Primary key que se busca</param>
    public TreeNode FindNodeByID(TreeNodeCollection InNodes, string valueFieldID)
    {
      FoundedNode = null; //cada búsqueda empieza de nuevo; la recursión sólo entra sin nodo encontrado
      foreach (TreeNode node in InNodes)
      {
        if (FoundedNode == null)
        {
          if (node.DataPath == valueFieldID) //remember we set "ID" in HierarchyData returned
          {
            FoundedNode= node;
            break;
          }
          else if (node.ChildNodes.Count > 0)
          {
            // The return value is not needed here: a match is left in FoundedNode, and the next
            // loop pass breaks on it.
            FindNodeByID(node.ChildNodes, valueFieldID);
          }
        }
        else
          break;
      }
      return FoundedNode;
    }
    private void Expand2Node(TreeNode node)
    {
      TreeNode iterNode = node;
      // Only the ancestors are expanded, so the node becomes visible while its own children stay
      // as they are.
      while (iterNode.Parent != null)
      {
        iterNode.Parent.Expand();
        iterNode = iterNode.Parent;
      }
    }
    /// <summary>
    /// Estado de la transacción
    /// </summary>
    public TransactionStateKind TransactionState
    {
      get
      {
        // The state is kept in ViewState so it survives postbacks. It reads as Browsing until it
        // is first set.
        if (ViewState["oTransactionState"] == null)
          return(TransactionStateKind.Browsing);
        return((TransactionStateKind) ViewState["oTransactionState"]);
      }
      set
      {
        try
        {
          if (this.BindingManager != null)
          {
            string EmptyNodeValue;
            TreeNode n;
            switch (value)
            {
              case TransactionStateKind.Adding:
                // While adding, the node of the row that was current before the add is selected.
                // Without one, the node whose path is "-1" is used.
                if ((this.BindingManager.Original != null) && (this.BindingManager.Original[this.ValueField]!=null))
                  EmptyNodeValue = this.BindingManager.Original[this.ValueField].ToString();
                else
                  EmptyNodeValue = "-1";
                n = this.FindNodeByID(this.Nodes, EmptyNodeValue);
                if (n!=null)
                {
                  n.Select();
                  Expand2Node(n);
                }
                

                break;
              default:
                if (this.BindingManager[this.ValueField]!=null)
                {
                  // This check reads the previous state before it is overwritten below. When
                  // leaving Adding with an empty tree, the nodes are rebuilt first so the search
                  // has something to find.
                  if ((ViewState["oTransactionState"]!=null) && ((TransactionStateKind)ViewState["oTransactionState"]==TransactionStateKind.Adding))
                  {
                    if (this.Nodes.Count==0)
                    {
                      this.Bind2DataSource(this.oBindingManager);
                      this.PerformDataBinding();
                    }
                  }
                  n = this.FindNodeByID(this.Nodes, this.BindingManager[this.ValueField].ToString());
                  if (n!=null)
                  {
                    n.Select();
                    Expand2Node(n);
                  }
                }
                break;
            }
            

          }
          // The state is saved only after the node selection, which keeps the previous-state check
          // above valid.
          ViewState["oTransactionState"] = value;
          
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
    }
    /// <summary>
    /// Binding Manager del control
    /// </summary>
    public IBindingManager BindingManager {
      get {
        return (oBindingManager);
      }
      set
      {
        try
        {
          if (oBindingManager != null)
          {
            oBindingManager.Binded -= new EventHandler(baTreeView_Binded);
            oBindingManager.TransactionStateChanged -= new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
          }
          oBindingManager = value;
          // Every Binded event rebuilds the data source from the manager's table. Clearing the
          // manager also clears DataSource.
          if (value != null)
          {
            oBindingManager.Binded += new EventHandler(baTreeView_Binded);
            oBindingManager.TransactionStateChanged += new TransactionStateChangeEventHandler(oBindingManager_TransactionStateChanged);
          }
          else
            this.DataSource = null;
        }
        catch(Exception err) {
          throw new baException(err, MethodBase.GetCurrentMethod());
        }
      }
    }
    /// <summary>
    /// Envía el DataTable como origen para los datos como la PK, nombre...
    /// </summary>
    private void baTreeView_Binded(object sender, EventArgs e)
    {
      this.Bind2DataSource(this.BindingManager);
    }
    /// <summary>
    /// Pasa al control el evento de cambio de estado del Binding Manager para tomar las acciones necesarias
    /// </summary>
    /// <param name="sender">Who raises the event</param>
    /// <param name="Was">Params which contain the ole status of the Binding Manager</param>
    /// <param name="Will">Params which contain the new status(after the transition of the Binding Manager has occured) of the Binding Manager</param>
    private void oBindingManager_TransactionStateChanged(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
    {
      try
			{
				// State changes are forwarded only when Behaviour is not NoBehaviour.
				if (this.stateMachineCtrl != null)
					this.stateMachineCtrl.SetTransactionStateState(Will.TransactionState);
			}
			catch(Exception err) {
				throw new baException(err, MethodBase.GetCurrentMethod());
			}
    }
    /// <summary>
    /// Columna de los datos que indica la descripción
    /// </summary>
    public string TextField 
    {
      get { return (this.textField); }
      set { this.textField = value; }
    }
    /// <summary>
    /// Columna de los datos que define la clave principal en la tabla logica
    /// </summary>
    public string ValueParentField {
      get { return (this.valueParentField); }
      set { this.valueParentField = value; }
    }
    /// <summary>
    /// Columna de los datos que define el primary key de la tabla(no se liga a enableMasterDetail)
    /// </summary>
    public string ValueField {
      get { return (this.valueField); }
      set { this.valueField = value; }
    }
    /// <summary>
    /// Puntero del ratón
    /// </summary>
    [Bindable(true), Category("Appearance"), DefaultValue("")]
		public System.Windows.Forms.Cursor Cursor
		{
			get
			{
				string v = Style["cursor"];
				//Este cambio se ha realizado poque al poner el estilo del control en visual studio se pierde.
				if (v != null)
					switch (v)
					{
						case "hand":
							return (System.Windows.Forms.Cursors.Hand);
					}
				return System.Windows.Forms.Cursors.Default;
			}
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
				catch(Exception err) {
					throw new baException(err, MethodBase.GetCurrentMethod());
				}
			}
		}
    public string Text {
      // Text is a plain field and is not stored in ViewState.
      get { return (this.text); }
      set { this.text = value; }
    }
    private string text;
    /// <summary>
    /// Count all the nodes of the tree using recursion
    /// </summary>
    private int TotalNodes(TreeNodeCollection ParentNodes) 
    {
      int result = 0;
        foreach (TreeNode child in ParentNodes)
        {
          result++;
          // Each node counts itself and then all of its descendants. A root with two children, one
          // of which has a child, gives 4. The whole tree is walked on every read of Count.
          result += this.TotalNodes(child.ChildNodes);
        }
        return result;
    }
    /// <summary>
    /// Total nodes count.
    /// </summary>
    public int Count 
    {
      get
      {
        return TotalNodes(Nodes);
      }
    }


    #endregion
    #endregion
  }
}
