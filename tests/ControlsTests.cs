/*
 * Drives each web control against a binding manager over a CategoryTable without a running
 * request. Postbacks are imitated by calling LoadPostData and RaisePostDataChangedEvent, or
 * RaisePostBackEvent, directly. The tests cover the text box, combo box, grid and tree view, which
 * follow the current row and move it. They also cover the AddEditDelete bar, which drives the
 * manager's states through its buttons, and the pixel Location and grey disabled text of the
 * controls.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Web.UI;
using Framework.baInterfaces;
using Framework.UI.baController;
using Framework.UI.baWebControls;
using Xunit;

namespace Framework.Tests
{
    public class ControlsTests
    {
        private readonly Page page = new Page();
        private readonly baBindingManager manager;

        public ControlsTests()
        {
            manager = Pages.Manager(page, new CategoryTable());
        }

        /// <summary>
        /// Post mirrors the page: the change event is raised only when LoadPostData reports a
        /// change, and false means nothing was raised.
        /// </summary>
        private static bool Post(IPostBackDataHandler control, string uniqueID, string value)
        {
            NameValueCollection form = new NameValueCollection();
            form.Add(uniqueID, value);
            if (!control.LoadPostData(uniqueID, form))
                return false;
            control.RaisePostDataChangedEvent();
            return true;
        }

        [Fact]
        public void TextBoxShowsTheFieldAndWritesItBack()
        {
            baTextBox box = new baTextBox();
            box.ID = "Name";
            page.Controls.Add(box);
            box.TextField = "Name";
            box.BindingManager = manager;
            box.Behaviour = ComponentUsage.DataEntry;

            // Browsing is outside a change, so the DataEntry box is disabled and shows the first
            // row, All.
            manager.TransactionState = TransactionStateKind.Browsing;
            Assert.Equal("All", box.Text);
            Assert.False(box.Enabled);

            manager.Find(2);
            manager.TransactionState = TransactionStateKind.Editing;
            Assert.Equal("Fruit", box.Text);
            Assert.True(box.Enabled);
            // Posting "Fruits" under the box's UniqueID writes the new text into the manager's
            // current row.
            Assert.True(Post(box, box.UniqueID, "Fruits"));
            Assert.Equal("Fruits", manager["Name"]);

            // a control without behaviour does not follow the state
            TransactionStateCtrl.GetTransactionStateCtrl(box, ComponentUsage.None).SetTransactionStateState(TransactionStateKind.Deleting);
            // SetTransactionStateState touches Enabled only for DataEntry and Navigation, so even
            // Deleting leaves the box enabled.
            Assert.True(box.Enabled);

            // a manager taken away no longer drives the box
            box.BindingManager = null;
            manager.TransactionState = TransactionStateKind.Browsing;
            // Had the box still been subscribed, Browsing would have disabled it as a DataEntry
            // control.
            Assert.True(box.Enabled);
        }

        [Fact]
        public void ComboBoxSelectionMovesTheManager()
        {
            baComboBox combo = new baComboBox();
            combo.ID = "Combo";
            page.Controls.Add(combo);
            combo.TextField = "Name";
            combo.ValueField = "ID";
            // Before any manager is assigned, the combo reports Browsing.
            Assert.Equal(TransactionStateKind.Browsing, combo.TransactionState);
            combo.BindingManager = manager;
            combo.BindingManager = manager;
            combo.Behaviour = ComponentUsage.Navigation;
            combo.DataBind();
            Assert.Equal(4, combo.Items.Count);
            // ListItems.Add returns the new item's index, 4 after the four rows.
            Assert.Equal(4, combo.ListItems.Add(new baListItem { Text = "Grain", Value = "5" }));
            Assert.Equal("Grain", combo.Items[4].Text);

            // The posted value "3" is matched through ValueField, so the manager moves to the row
            // with ID 3.
            Assert.True(Post(combo, combo.UniqueID, "3"));
            Assert.Equal("Vegetables", manager["Name"]);

            // assigned twice, the combo still takes each state once: one empty item while editing
            manager.TransactionState = TransactionStateKind.Editing;
            // As a Navigation control, the combo is disabled while Editing.
            Assert.False(combo.Enabled);
            // Worked count: 4 rows, plus the Grain item added by hand, plus one empty item, gives
            // 6.
            Assert.Equal(6, combo.Items.Count);

            // the state it is given, not the manager's
            manager.TransactionState = TransactionStateKind.Browsing;
            combo.TransactionState = TransactionStateKind.Editing;
            // Given Editing directly, the combo selects the value -1 even though the manager is
            // Browsing.
            Assert.Equal("-1", combo.SelectedValue);
        }

        [Fact]
        public void GridSelectionMovesTheManager()
        {
            baGrid grid = new baGrid();
            grid.ID = "Grid";
            page.Controls.Add(grid);
            grid.ValueField = "ID";
            Assert.Equal(TransactionStateKind.Browsing, grid.TransactionState);
            grid.BindingManager = manager;
            grid.DataBind();
            Assert.Equal(4, grid.Rows.Count);

            ((IPostBackEventHandler)grid).RaisePostBackEvent("Select$3");
            Assert.Equal("Apples", manager["Name"]);

            manager.Find(2);
            manager.TransactionState = TransactionStateKind.Browsing;
            grid.DataBind();
            // On DataBind the grid selects the current row's position: ID 2 sits at index 1.
            Assert.Equal(1, grid.SelectedIndex);
        }

        [Fact]
        public void TreeViewShowsTheSelfReferencingTableAndSelectsRows()
        {
            baTreeView tree = new baTreeView();
            tree.ID = "Tree";
            page.Controls.Add(tree);
            tree.ValueField = "ID";
            tree.ValueParentField = "ParentID";
            tree.TextField = "Name";
            tree.BindingManager = manager;
            manager.Bind();
            int moves = 0;
            manager.PositionChanged += (sender, e) => moves++;
            tree.DataBind();
            // DataBind of the tree must not move the manager's current row.
            Assert.Equal(0, moves);

            Assert.Equal(4, tree.Count);
            TreeNode root = tree.Nodes[0];
            Assert.Equal("All", root.Text);
            // Following ParentID, Apples is the first child of All's first child.
            Assert.Equal("Apples", root.ChildNodes[0].ChildNodes[0].Text);

            // the tree's data: a node stays its own row once its children are read, and a leaf has none
            IHierarchicalEnumerable top = ((IHierarchicalDataSource)tree.DataSource).GetHierarchicalView("").Select();
            IEnumerator first = top.GetEnumerator();
            first.MoveNext();
            IHierarchyData all = top.GetHierarchyData(first.Current);
            // Two passes show that a second GetChildren call gives the same single leaf and the
            // node still reports All.
            for (int read = 0; read < 2; read++)
            {
                string leaves = "";
                foreach (IHierarchyData child in all.GetChildren())
                    leaves += child.HasChildren ? "" : child.ToString();
                Assert.Equal("Vegetables", leaves);
                Assert.Equal("All", ((DataRow)all.Item)["Name"]);
            }

            // the runtime's postback argument for a click on the node at position 0_1
            ((IPostBackEventHandler)tree).RaisePostBackEvent("sel|0_1");
            // Position 0_1 is the second child of the first root, which is Vegetables.
            Assert.Equal("Vegetables", manager["Name"]);

            // the selection follows each current row in turn
            tree.Behaviour = ComponentUsage.Navigation;
            manager.Find(4);
            manager.TransactionState = TransactionStateKind.Browsing;
            // With Navigation behaviour, each Browsing state moves the selected node to the
            // current row.
            Assert.Equal("Apples", tree.SelectedNode.Text);
            manager.Find(2);
            manager.TransactionState = TransactionStateKind.Browsing;
            Assert.Equal("Fruit", tree.SelectedNode.Text);
        }

        /// <summary>
        /// Imitates a click by raising the named child button's postback event with an empty
        /// argument.
        /// </summary>
        private static void Click(AddEditDelete bar, string button)
        {
            ((IPostBackEventHandler)bar.FindControl(button)).RaisePostBackEvent("");
        }

        /// <summary>
        /// Joins the text of the enabled buttons only, in bar order, so "Cancel Confirm" means the
        /// started button and Confirm.
        /// </summary>
        private static string Buttons(AddEditDelete bar)
        {
            string shown = "";
            foreach (string id in new[] { "AddButton", "EditButton", "DeleteButton", "ConfirmButton" })
            {
                IButton button = (IButton)bar.FindControl(id);
                shown += button.Enabled ? button.Text + " " : "";
            }
            return shown.Trim();
        }

        [Fact]
        public void AddEditDeleteButtonsDriveTheManager()
        {
            DataTable table = (DataTable)manager.DataSource;
            // The manager falls back to this default state after each confirm or cancel, as the
            // Browsing assertions below check.
            manager.DefaultTransactionState = TransactionStateKind.Browsing;
            AddEditDelete bar = new AddEditDelete();
            bar.ID = "Bar";
            page.Controls.Add(bar);
            bar.BindingManager = manager;
            manager.Bind();
            // Outside a change, only Add, Edit and Delete are enabled.
            Assert.Equal("Add Edit Delete", Buttons(bar));

            Click(bar, "AddButton");
            Assert.Equal(TransactionStateKind.Adding, manager.TransactionState);
            Assert.Equal("Cancel Confirm", Buttons(bar));
            manager["ParentID"] = 1;
            manager["Name"] = "Grain";
            Click(bar, "ConfirmButton");
            Assert.Equal(TransactionStateKind.Browsing, manager.TransactionState);
            Assert.Equal("Add Edit Delete", Buttons(bar));
            // The confirmed add is written into the table, where the test looks it up as ID 10.
            Assert.Equal("Grain", table.Rows.Find(10)["Name"]);

            Click(bar, "EditButton");
            Assert.Equal("Cancel Confirm", Buttons(bar));
            manager["Name"] = "Corn";
            // A second Edit click cancels: Undo restores Grain and the manager returns to
            // Browsing.
            Click(bar, "EditButton");
            Assert.Equal(TransactionStateKind.Browsing, manager.TransactionState);
            Assert.Equal("Grain", manager["Name"]);

            Click(bar, "DeleteButton");
            Assert.Equal(TransactionStateKind.Deleting, manager.TransactionState);
            Click(bar, "ConfirmButton");
            Assert.Null(table.Rows.Find(10));
            // The confirmed delete removes the added row, leaving the fixture's four rows.
            Assert.Equal(4, table.Rows.Count);
        }

        [Fact]
        public void LocationIsSetInPixels()
        {
            foreach (WebControl control in new WebControl[] { new baTextBox(), new baComboBox(), new baGrid(), new baTreeView(), new baButton(), new AddEditDelete() })
            {
                // Reflection lets one loop set and read Location on each control type.
                control.GetType().GetProperty("Location").SetValue(control, new Point(10, 20));
                // The X coordinate becomes the left style in pixels, and reading Location gives
                // back the same point.
                Assert.Equal("10px", control.Style["left"]);
                Assert.Equal(new Point(10, 20), control.GetType().GetProperty("Location").GetValue(control));
            }
        }

        [Fact]
        public void ButtonIsGreyWhenDisabled()
        {
            baButton button = new baButton();
            button.Enabled = false;
            Assert.False(button.Enabled);
            // Disabling colours the text Gray, and enabling removes the colour style again.
            Assert.Equal("Gray", button.Style["color"]);
            button.Enabled = true;
            Assert.True(button.Enabled);
            Assert.Null(button.Style["color"]);
        }
    }
}
