using System;
using System.Reflection;
using Framework.Lib;
using Framework.UI.baController;
using Framework.baInterfaces;


namespace Framework.UI.baWebControls
{
  /// <summary>
  /// Represents a lookup relation between two objects. This kind of
  /// relation has fixed behaviour:
  ///   DetailBindingManager's PositionChanged event is handled and positions
  ///   MasterBindingManager's position to the matching row
  ///   If master data is empty then MasterBindingManager's transaction state is
  ///   Browse else it sets to DraftFindHasFocus.
  /// </summary>
  public class baLookupRelation : baGenericRelation
  {

    /// <summary>
    /// Constructor class. Constructs a baLookupRelation wrapper class 
    /// around baBindingRelation object
    /// </summary>    
    public baLookupRelation(baBindingRelation bindingRelation)
      : base(bindingRelation)
    {
    }

    /// <summary>
    /// Fetchs Master data and evantualy set detail data when
    /// MasterBindingManager object is assigned
    /// </summary>
    public override void BindMasterBindingManager()
    {
      try
      {
        if (bindingRelation.MasterBindingManager != null && bindingRelation.DetailBindingManager != null)
        {
          // Master rows are fetched first so that Find in DetailBindingManager_PositionChanged has
          // rows to search.
          FetchData(bindingRelation.MasterBindingManager);                   
          //We must refresh DetailBindingManager. For this reason DetailBindingManager 
          //fetch data twice. First fetches data for filter adjustment,
          //and later fetches data for binding control data row positionning.   
          bindingRelation.DetailBindingManager.Filter = "";                  
          FetchData(bindingRelation.DetailBindingManager);         

          //Event for QueryFill method
          bindingRelation.DetailBindingManager.PositionChanged += new
            EventHandler(DetailBindingManager_PositionChanged);
          bindingRelation.DetailBindingManager.TransactionStateChange += new
            TransactionStateChangeEventHandler(DetailBindingManager_TransactionStateChange);

          // Both handlers are attached above before this call, so any position change from
          // MoveFirst reaches them. On a postback the detail keeps its position, and an empty
          // detail is never moved.
          if (!(bindingRelation.Page.IsPostBack) && !(bindingRelation.DetailBindingManager.IsEmpty)) 
            bindingRelation.DetailBindingManager.MoveFirst();
        }
      }
      catch (Exception ex)
      {
        throw new baException(ex, MethodBase.GetCurrentMethod());
      }
    }

    /// <summary>
    /// Occurs after a successfull execution of QueryFill method.
    /// It's used to search MasterRow in MasterDataSet.
    /// </summary>
    /// <param name="sender">The sender that call this.</param>
    /// <param name="e">EventArgs object.</param>
    private void DetailBindingManager_PositionChanged(object sender, EventArgs e)
    {
      try
      {
        if (bindingRelation.MasterBindingManager != null && bindingRelation.DetailBindingManager != null)
        {
          // The master is positioned on the row whose key matches the detail's current foreign key
          // value. Its state is then chosen by whether the master holds any data.
          bindingRelation.MasterBindingManager.Find(bindingRelation.DetailBindingManager[bindingRelation.DetailForeignKey]);
          if (bindingRelation.MasterBindingManager.IsEmpty)
            bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.Browse;
          else
            bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftFindHasFocus;

        }
      }
      catch (Exception ex)
      {
        throw new baException(ex, MethodBase.GetCurrentMethod());
      }
    }

    /// <summary>
    /// Controls TransactionStateKind for both Master and Detail BindingManager objects.
    /// </summary>
    /// <param name="sender">The sender that call this.</param>
    /// <param name="Was">Previous transaction state.</param>
    /// <param name="Will">Next transaction state.</param>
    private void DetailBindingManager_TransactionStateChange(object sender,
      TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
    {
      // The outer switch is on the previous detail state and the inner one is on the requested
      // state. A pair not listed here leaves both managers as they are.
      switch (Was.TransactionState)
      {
        case TransactionStateKind.DraftDelete:
        case TransactionStateKind.DraftInsert:
        case TransactionStateKind.DraftUpdate:
          switch (Will.TransactionState)
          {
            case TransactionStateKind.DraftIdle:
            case TransactionStateKind.DraftFindCurrent:
              // Writing to Will replaces the requested detail state. Leaving an edit state for
              // DraftIdle or DraftFindCurrent always ends in DraftIdle.
              Will.TransactionState = TransactionStateKind.DraftIdle;
              //Allways leaved in DraftIdle Transaction state
              //Detail transaction state (DetailBindingManager) can never be modified by user.
              if (bindingRelation.MasterBindingManager.IsEmpty)
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.Browse;
              else
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftFindHasFocus;
              break;
            // Leaving an edit state for DraftFind puts the master in Browse whether or not it is
            // empty.
            case TransactionStateKind.DraftFind:
              bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.Browse;
              break;
          }
          break;
        // When the detail enters DraftDelete or DraftInsert, the master goes to DraftFind if empty
        // and DraftIdle otherwise. DraftUpdate puts the master in Browse.
        case TransactionStateKind.Browse:
        case TransactionStateKind.DraftIdle:
        case TransactionStateKind.DraftFind:
        case TransactionStateKind.DraftFindCurrent:
          switch (Will.TransactionState)
          {
            case TransactionStateKind.DraftDelete:
            case TransactionStateKind.DraftInsert:
              if (bindingRelation.MasterBindingManager.IsEmpty)
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftFind;
              else
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftIdle;
              break;
            case TransactionStateKind.DraftIdle:
            case TransactionStateKind.DraftFind:
            case TransactionStateKind.DraftFindCurrent:
              if (bindingRelation.MasterBindingManager.IsEmpty)
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.Browse;
              else
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftFindHasFocus;
              break;
            case TransactionStateKind.DraftUpdate:
              bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.Browse;
              break;
          }
          break;
      }
    }

    /// <summary>
    /// Fits Detail TransactionState and fetchs data when Master TransactionState gets changed.
    /// </summary>
    public override void SetRelationTransactionState()
    {
      // Only the detail is null-checked, so MasterBindingManager must already be assigned when
      // this runs.
      if (bindingRelation.DetailBindingManager != null)
      {
        switch (bindingRelation.MasterBindingManager.TransactionState)
        {
          case TransactionStateKind.DraftDelete:
          case TransactionStateKind.DraftInsert:
          case TransactionStateKind.DraftUpdate:
            // The detail is disabled while the master is in any edit state, so both cannot be
            // edited at once.
            bindingRelation.DetailBindingManager.Enabled = false;
            break;
          case TransactionStateKind.DraftFind:
          case TransactionStateKind.DraftFindEmpty:
          case TransactionStateKind.DraftFindHasFocus:
          case TransactionStateKind.DraftFindFilter:
            bindingRelation.DetailBindingManager.Enabled = true;
            break;
          case TransactionStateKind.DraftIdle:
          case TransactionStateKind.DraftFindCurrent:
            bindingRelation.DetailBindingManager.Enabled = true;
            // The master is moved to DraftFindHasFocus only when the detail is not mid-edit. A
            // detail delete, insert or update keeps the master state as it is.
            switch (bindingRelation.DetailBindingManager.TransactionState)
            {
              case TransactionStateKind.DraftDelete:
              case TransactionStateKind.DraftInsert:
              case TransactionStateKind.DraftUpdate:
                break;
              default:
                bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftFindHasFocus;
                break;
            }
            break;
        }

        //Refresh binding controls data if detail data is not empty
        if (!(bindingRelation.Page.IsPostBack) && !(bindingRelation.DetailBindingManager.IsEmpty))
        {
          // The master is refreshed before the detail. Both refreshes run only on the first load
          // with a non-empty detail.
          bindingRelation.MasterBindingManager.Refresh();
          bindingRelation.DetailBindingManager.Refresh();
        }
      }
    }
  }
}
