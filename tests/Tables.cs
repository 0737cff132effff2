/*
 * Defines fixture tables in the shape a page hands to baBindingManager. Category refers to itself
 * through ParentID: All is the root, Fruit and Vegetables sit under All, and Apples sits under
 * Fruit. Product points through CategoryID at Fruit and Vegetables, with two products each.
 * Pages.Manager puts a manager named after a table on a Page and binds it to that table.
 */
using System;
using System.Data;
using System.Web.UI;
using Framework.UI.baWebControls;

namespace Framework.Tests
{
    /// <summary>
    /// Typed tables as a page hands them to baBindingManager: a self-referencing category table and its products
    /// </summary>
    public class CategoryTable : DataTable
    {
        public CategoryTable() : base("Category")
        {
            DataColumn id = Columns.Add("ID", typeof(int));
            id.AutoIncrement = true;
            // The seeded rows give their IDs explicitly as 1 to 4, and rows added without an ID
            // are numbered from 10, clear of those.
            id.AutoIncrementSeed = 10;
            Columns.Add("ParentID", typeof(int));
            Columns.Add("Name", typeof(string));
            PrimaryKey = new[] { id };
            Rows.Add(1, -1, "All");
            Rows.Add(2, 1, "Fruit");
            Rows.Add(3, 1, "Vegetables");
            Rows.Add(4, 2, "Apples");
        }
    }

    public class ProductTable : DataTable
    {
        public ProductTable() : base("Product")
        {
            DataColumn id = Columns.Add("ID", typeof(int));
            id.AutoIncrement = true;
            id.AutoIncrementSeed = 10;
            Columns.Add("CategoryID", typeof(int));
            Columns.Add("Name", typeof(string));
            PrimaryKey = new[] { id };
            Rows.Add(1, 2, "Banana");
            Rows.Add(2, 3, "Carrot");
            Rows.Add(3, 2, "Cherry");
            Rows.Add(4, 3, "Leek");
        }
    }

    internal static class Pages
    {
        /// <summary>
        /// A page holding the controls, with a binding manager over the table
        /// </summary>
        public static baBindingManager Manager(Page page, DataTable table)
        {
            baBindingManager manager = new baBindingManager();
            // Naming the manager after the table, as in CategoryManager, gives two managers on the
            // same page distinct IDs.
            manager.ID = table.TableName + "Manager";
            page.Controls.Add(manager);
            manager.DataSource = table;
            return manager;
        }
    }
}
