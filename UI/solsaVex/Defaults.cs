/*
 * Returns a fixed dotted name through a static method; instances cannot be created.
 */
using System.Windows;

namespace Framework.UI.solsaVex
{
  public class Defaults
  {
    /// <summary>
    /// Private, so code outside this class cannot construct it.
    /// </summary>
    private Defaults()
		{}

		public static string AddEditDelete()
		{
		  return  "Framework.UI.solsaVex.AddEditDelete";
		}
  }
}
