using System;
using System.Reflection;
using Framework.Lib;
using Framework.baInterfaces;

namespace Framework.UI.baWebControls
{
  /// <summary>
  /// Represents a masterdetailself relation between two objects
  /// </summary>
  public class baMasterDetailRelation : baGenericRelation
  {
    #region Constructor, Destructor
    /// <summary>
    /// Constructor class. Constructs a baMasterDetailRelation wrapper class 
    /// around baBindingRelation object
    /// </summary>    
    public baMasterDetailRelation(baBindingRelation bindingRelation)
      : base(bindingRelation)
    {
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Fetchs Master data and evantualy set detail data when
    /// MasterBindingManager object is assigned
    /// </summary>
    public override void BindMasterBindingManager()
    {
      try
      {
        if (bindingRelation.MasterBindingManager != null)
        {
          FetchData(bindingRelation.MasterBindingManager);
          bindingRelation.MasterBindingManager.PositionChanged += new
            EventHandler(MasterBindingManager_PositionChanged);
          if (bindingRelation.DetailBindingManager != null)
          {
            bindingRelation.DetailBindingManager.TransactionStateChange += new
              TransactionStateChangeEventHandler(DetailBindingManager_TransactionStateChange);
          }
          // The handler above only covers later position changes, so the detail is loaded here for
          // the master's initial position.
          SetDetailData();
        }
      }
      catch (Exception ex)
      {
        throw new baException(ex, MethodBase.GetCurrentMethod());
      }
    }
    /// <summary>
    /// Set detail data when MasterBindingManager's PositionChanged event fires.
    /// </summary>
    /// <param name="sender">Control that throw the event.</param>
    /// <param name="e">EventsArgs object.</param>
    private void MasterBindingManager_PositionChanged(object sender, EventArgs e)
    {
      try
      {
        SetDetailData();
      }
      catch (Exception ex)
      {
        throw new baException(ex, MethodBase.GetCurrentMethod());
      }
    }

    /// <summary>
    /// Set detail data when called.
    /// </summary>
    private void SetDetailData()
    {
      try
      {
        // When the master's current key is null, the detail keeps its previous filter and rows.
        if (bindingRelation.MasterBindingManager[bindingRelation.MasterPrimaryKey] != null && bindingRelation.DetailBindingManager != null)
        {
          // This builds an equality filter from the master's current key. For example,
          // DetailForeignKey "MasterID" and a key of 7 give "MasterID = 7".
          bindingRelation.DetailBindingManager.Filter = bindingRelation.DetailForeignKey + " = " +
            bindingRelation.MasterBindingManager[bindingRelation.MasterPrimaryKey];
          FetchData(bindingRelation.DetailBindingManager);
          // The detail is repositioned only when it has rows and its current "ID" is not found by
          // Exist. During DraftInsert it moves to the last row, otherwise to the first.
          if (bindingRelation.DetailBindingManager.Count > 0 && !(bindingRelation.DetailBindingManager.Exist(bindingRelation.DetailBindingManager["ID"])))
          {
            if (bindingRelation.DetailBindingManager.TransactionState == TransactionStateKind.DraftInsert)
              bindingRelation.DetailBindingManager.MoveLast();
            else
              bindingRelation.DetailBindingManager.MoveFirst();
          }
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
    /// Control that BindingManager state has been reset in QueryFill method.
    /// </summary>
    /// <param name="sender">The sender that call this.</param>
    /// <param name="Was">Previous transaction state.</param>
    /// <param name="Will">Next transaction state.</param>
    private void DetailBindingManager_TransactionStateChange(object sender, TransactionStateChangeArgs Was, TransactionStateChangeArgs Will)
    {
      // The switch is on the requested detail state first. The previous state matters only in the
      // default branch.
      switch (Will.TransactionState)
      {
        // Writing to Will replaces the requested state. While the master is in DraftFind, the
        // detail goes to Browse instead of DraftIdle.
        case TransactionStateKind.DraftIdle:
          //Don't set DraftIdle state when master transaction state is DraftFind
          if (bindingRelation.MasterBindingManager.TransactionState == TransactionStateKind.DraftFind)
            Will.TransactionState = TransactionStateKind.Browse;
          break;
        case TransactionStateKind.DraftDelete:
        case TransactionStateKind.DraftInsert:
        case TransactionStateKind.DraftUpdate:
          //Detail transaction state can never go to change states
          bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.Browse;
          break;
        default:
          // The master returns to DraftIdle only when the detail leaves delete, insert or update
          // for a state other than those three and DraftIdle.
          switch (Was.TransactionState)
          {
            //While Master Transaction state is not DraftIdle, detail can never go change state to
            //Draft charge states.
            case TransactionStateKind.DraftDelete:
            case TransactionStateKind.DraftInsert:
            case TransactionStateKind.DraftUpdate:
              bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftIdle;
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
      switch (bindingRelation.MasterBindingManager.TransactionState)
      {
        // Other master states, such as Browse, change neither manager here.
        case TransactionStateKind.DraftFind:
        case TransactionStateKind.DraftDelete:
        case TransactionStateKind.DraftInsert:
        case TransactionStateKind.DraftUpdate:
          //Take Master transaction state for allow only detail works on 
          //chaged data while user do not save it.
          if (bindingRelation.DetailBindingManager != null)
            bindingRelation.DetailBindingManager.TransactionState = TransactionStateKind.Browse;
          break;
        case TransactionStateKind.DraftIdle:
        case TransactionStateKind.DraftFindCurrent:
        case TransactionStateKind.DraftFindEmpty:
        case TransactionStateKind.DraftFindHasFocus:
        case TransactionStateKind.DraftFindFilter:
          if (bindingRelation.DetailBindingManager != null)
          {
            // A detail in Browse or an edit state is left as it is. Any find or idle detail state
            // is normalised to DraftIdle, and then the master state is chosen by whether the
            // detail is empty.
            switch (bindingRelation.DetailBindingManager.TransactionState)
            {
              case TransactionStateKind.DraftFind:
              case TransactionStateKind.DraftIdle:
              case TransactionStateKind.DraftFindCurrent:
              case TransactionStateKind.DraftFindEmpty:
              case TransactionStateKind.DraftFindHasFocus:
              case TransactionStateKind.DraftFindFilter:
                bindingRelation.DetailBindingManager.TransactionState = TransactionStateKind.DraftIdle;
                if (bindingRelation.DetailBindingManager.IsEmpty)
                {
                  bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftIdle; //Fuerza a que muestre la master
                }
                else
                {
                  bindingRelation.MasterBindingManager.TransactionState = TransactionStateKind.DraftFindFilter; //Fuerza a que muestre por filtro la master
                }

                break;
            }
          }
          break;
      }
    }
    #endregion
  }
}
