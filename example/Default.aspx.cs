using System;
using System.Data;
using System.Web.UI;
using Framework.baInterfaces;
using Framework.DAL;
using Framework.UI.baWebControls;

namespace Example
{
    /// <summary>
    /// The self-referencing categories; the root's ParentID is -1
    /// </summary>
    public class CategoryTable : DataTable
    {
        /// <summary>
        /// ID is the key and AutoIncrement numbers rows added to this table locally.
        /// </summary>
        public CategoryTable() : base("Category")
        {
            DataColumn id = Columns.Add("ID", typeof(int));
            id.AutoIncrement = true;
            Columns.Add("ParentID", typeof(int));
            Columns.Add("Name", typeof(string));
            PrimaryKey = new DataColumn[] { id };
        }
    }

    public class ProductTable : DataTable
    {
        public ProductTable() : base("Product")
        {
            DataColumn id = Columns.Add("ID", typeof(int));
            id.AutoIncrement = true;
            Columns.Add("CategoryID", typeof(int));
            Columns.Add("Name", typeof(string));
            PrimaryKey = new DataColumn[] { id };
        }
    }

    /// <summary>
    /// The TypeName and SelectMethods of the page's binding managers: each gives the manager its typed table
    /// </summary>
    public class Catalog
    {
        public CategoryTable GetCategories() { return new CategoryTable(); }

        public ProductTable GetProducts() { return new ProductTable(); }
    }

    /// <summary>
    /// Categories in a tree and a combo, the selected category's products in a grid, the current
    /// product's name in a text box, and buttons that add, edit and delete products
    /// </summary>
    public class _Default : Page
    {
        protected baBindingManager Categories;
        protected baBindingManager Products;
        protected baBindingRelation CategoryProducts;
        protected baTreeView CategoryTree;
        protected baComboBox CategoryCombo;
        protected baTextBox ProductName;
        protected AddEditDelete ProductButtons;

        /// <summary>
        /// One connection per page instance: opened in Page_Init, closed in Page_Unload.
        /// </summary>
        private DBase db = new DBase();
        /// <summary>
        /// Static, so it serialises inserts across every page instance in this application domain.
        /// </summary>
        private static readonly object InsertLock = new object();

        /// <summary>
        /// Wiring must be done here, before Page_Load binds the relation. The relation matches
        /// Categories.ID to Products.CategoryID.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            db.open();
            CategoryTree.BindingManager = Categories;
            CategoryCombo.BindingManager = Categories;
            ProductName.BindingManager = Products;
            ProductButtons.BindingManager = Products;
            CategoryProducts.MasterBindingManager = Categories;
            CategoryProducts.DetailBindingManager = Products;
            CategoryProducts.MasterPrimaryKey = "ID";
            CategoryProducts.DetailForeignKey = "CategoryID";
        }

        // each request fetches the data again: only the current rows live in the ViewState
        protected void Page_Load(object sender, EventArgs e)
        {
            CategoryProducts.Bind();
        }

        // after the postback events
        protected void Page_PreRender(object sender, EventArgs e)
        {
            DataBind();
        }

        protected void Page_Unload(object sender, EventArgs e)
        {
            db.close();
        }

        protected void Categories_FetchData(object sender, BindingManagerArgs e)
        {
            db.FillDataSet((DataTable)e.BindingManager.DataSource);
        }

        protected void Products_FetchData(object sender, BindingManagerArgs e)
        {
            // Passes the manager's Filter, so only products matching it are read.
            db.FillDataSet((DataTable)e.BindingManager.DataSource, e.BindingManager.Filter);
        }

        protected void Products_AddConfirmed(object sender, BindingManagerArgs e)
        {
            baToken token = ProductToken(e.BindingManager);
            // A new product belongs to the category that is current when the add is confirmed.
            token["CategoryID"].FieldValue = Categories["ID"];
            // the new row takes the ID that the database gave it: no other request inserts in between
            lock (InsertLock)
            {
                new TableModel(db, token).Insert(token);
                e.BindingManager["ID"] = db.ExecuteScalar("SELECT MAX(ID) FROM Product");
            }
            // Also written into the bound row so it shows the same category that was stored.
            e.BindingManager["CategoryID"] = Categories["ID"];
        }

        protected void Products_EditConfirmed(object sender, BindingManagerArgs e)
        {
            baToken token = ProductToken(e.BindingManager);
            new TableModel(db, token).Update(token);
        }

        protected void Products_DeleteConfirmed(object sender, BindingManagerArgs e)
        {
            baToken token = ProductToken(e.BindingManager);
            new TableModel(db, token).Delete(token);
        }

        /// <summary>
        /// The token is built from a ProductTable so its fields match the bound row's columns; each
        /// field takes the value of the same-named column.
        /// </summary>
        private static baToken ProductToken(IBindingManager products)
        {
            baToken token = new baToken(new ProductTable());
            foreach (baToken.baField field in token.Fields.Values)
                field.FieldValue = products[field.Column.ColumnName];
            return token;
        }
    }
}
