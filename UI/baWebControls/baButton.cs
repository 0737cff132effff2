/*
 * Subclasses the Web Forms Button to keep an extra name string and to map Enabled, Location and
 * Cursor onto the control's inline style entries. Location reads and writes LEFT/TOP pixel values,
 * and Cursor translates between the "hand" style value and Windows Forms cursors. Failures are
 * rethrown wrapped in baException, except in Location's getter, which throws a plain Exception.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Reflection;
using System.Web.UI.WebControls;
using Framework.baInterfaces;
using Framework.Lib;

namespace Framework.UI.baWebControls
{
  /// <summary>
  /// Web button control implementing IButton.
  /// </summary>
  [
  DefaultProperty("Text"),
  ToolboxData("<{0}:baButton runat=server></{0}:baButton>")
  ]
  public class baButton : System.Web.UI.WebControls.Button, IButton
  {
    /// <summary>
    /// Store name of control
    /// </summary>
    string ControlName;

    #region Properties
    /// <summary>
    /// Control is gray if it is disabled
    /// </summary>
    public override bool Enabled
    {
      set
      {
        base.Enabled = value;
      }
      get
      {
        try
        {
          // The gray color is applied here in the getter, not in the setter, so after setting
          // Enabled the style only matches the state once the property is read.
          if (base.Enabled)
            this.Style.Remove("color");
          else
            this.Style.Add("color", "Gray");
          return base.Enabled;
        }
        catch (Exception ex)
        {
          throw new baException(ex, MethodBase.GetCurrentMethod());
        }
      }
    }
    /// <summary>
    /// Control's name
    /// </summary>
    public string Name
    {
      set
      {
        this.ControlName = value;
      }
      get
      {
        return this.ControlName;
      }
    }

    [
    DefaultValue(""),
    Category("Appearance"),
    Bindable(true),
    Description("In order to set the location:\r\n - Right click on control and select Style...r\n - In Style Builder dialog box, go to Position and set Position mode to Absolutely reposition")
    ]
    public System.Drawing.Point Location
    {
      get
      {
        try
        {
          // Example: LEFT "120px" and TOP "40px" give Point(120, 40); a missing entry or a
          // non-integer value such as "12.5px" fails and lands in the catch below.
          return new System.Drawing.Point(int.Parse(this.Style["LEFT"].Replace("px", "")), int.Parse(this.Style["TOP"].Replace("px", "")));
        }
        catch
        {
          throw new Exception("Control should be in absolute positioning style");
        }
      }
      set
      {
        try
        {
          // Writes whole pixel values with the "px" suffix, the same format the getter strips
          // before parsing.
          this.Style["LEFT"] = value.X.ToString() + "px";
          this.Style["TOP"] = value.Y.ToString() + "px";
        }
        catch (Exception ex)
        {
          throw new baException(ex, MethodBase.GetCurrentMethod());
        }
      }
    }

    /// <summary>
    /// Return the current cursor
    /// </summary>
    [
    DefaultValue(""),
    Bindable(true),
    Category("Appearance")
    ]
    public System.Windows.Forms.Cursor Cursor
    {
      get
      {
        // Any style value other than "hand", including no cursor entry at all, reads back as
        // Default.
        switch (this.Style["cursor"])
        {
          case "hand":
            return System.Windows.Forms.Cursors.Hand;
          default:
            return System.Windows.Forms.Cursors.Default;
        }
      }
      set
      {
        try
        {
          // Only Hand and Default are handled; any other cursor leaves the existing style entry
          // unchanged.
          if (value == System.Windows.Forms.Cursors.Hand)
          {
            this.Style["cursor"] = "hand";
          }
          if (value == System.Windows.Forms.Cursors.Default)
          {
            this.Style.Remove("cursor");
          }
        }
        catch (Exception ex)
        {
          throw new baException(ex, MethodBase.GetCurrentMethod());
        }
      }
    }
    #endregion
  }
}
