/*
 * Tests baBindingRelation linking two baBindingManagers on one Page, with categories as the master
 * and products as the detail. The constructor builds each manager over a typed table and attaches
 * a FetchData handler that serves rows from a second copy of that table. It then adds the relation
 * to the page and sets its master and detail. Each test picks key columns and a RelationKind,
 * calls Bind, and then moves one manager with Find to check how the relation refilters or
 * repositions the other.
 */
using System.Data;
using System.Web.UI;
using Framework.baInterfaces;
using Framework.UI.baWebControls;
using Xunit;

namespace Framework.Tests
{
    public class RelationTests
    {
        private readonly Page page = new Page();
        private readonly baBindingManager categories;
        private readonly baBindingManager products;
        private readonly baBindingRelation relation = new baBindingRelation();

        public RelationTests()
        {
            categories = Pages.Manager(page, new CategoryTable());
            products = Pages.Manager(page, new ProductTable());
            // The copies passed here are separate instances from the tables the managers hold as
            // DataSource.
            Fetch(categories, new CategoryTable());
            Fetch(products, new ProductTable());
            relation.ID = "Relation";
            page.Controls.Add(relation);
            relation.MasterBindingManager = categories;
            relation.DetailBindingManager = products;
        }

        /// <summary>
        /// What a page's FetchData handler does: fills the manager's table with the rows its filter selects
        /// </summary>
        private static void Fetch(baBindingManager manager, DataTable source)
        {
            // DataTable.Select applies the manager's current Filter expression, and each matching
            // row is copied into the manager's own table.
            manager.FetchData += (sender, e) =>
            {
                DataTable table = (DataTable)e.BindingManager.DataSource;
                foreach (DataRow row in source.Select(e.BindingManager.Filter))
                    table.ImportRow(row);
            };
        }

        [Fact]
        public void MasterDetailFiltersTheDetailWhenTheMasterMoves()
        {
            relation.MasterPrimaryKey = "ID";
            relation.DetailForeignKey = "CategoryID";
            relation.Relation = RelationKind.MasterDetail;
            relation.Bind();
            Assert.Equal(0, products.Count);

            // Category 2 is Fruit, and its products are Banana and Cherry, so the current product
            // is Banana.
            categories.Find(2);
            Assert.Equal(2, products.Count);
            Assert.Equal("Banana", products["Name"]);

            // Category 3 is Vegetables, with Carrot and Leek.
            categories.Find(3);
            Assert.Equal(2, products.Count);
            Assert.Equal("Carrot", products["Name"]);
        }

        [Fact]
        public void LookupMovesTheMasterToTheDetailsForeignKey()
        {
            relation.DetailForeignKey = "CategoryID";
            relation.Relation = RelationKind.Lookup;
            relation.Bind();
            // In Lookup the master follows the detail's foreign key: the current product Banana
            // has CategoryID 2, which is Fruit.
            Assert.Equal("Fruit", categories["Name"]);

            // Product 4 is Leek with CategoryID 3, so the master moves to Vegetables and is left
            // in find state.
            products.Find(4);
            Assert.Equal("Vegetables", categories["Name"]);
            Assert.Equal(TransactionStateKind.DraftFindHasFocus, categories.TransactionState);
        }
    }
}
