/*
 * Exercises baBindingManager over a CategoryTable fixture: row navigation and search, the add,
 * edit and delete cycle with its confirmed events, Undo, and the ViewState round trip of a
 * postback. xUnit builds a new instance for each test, so each test starts with a fresh table and
 * manager. The assertions fix the fixture's rows: All comes first, Vegetables has ID 3 at position
 * 2, and Apples has ID 4 and comes last.
 */
using System.Data;
using System.Web.UI;
using Framework.baInterfaces;
using Framework.UI.baWebControls;
using Xunit;

namespace Framework.Tests
{
    public class BindingManagerTests
    {
        private readonly CategoryTable table = new CategoryTable();
        private readonly baBindingManager manager;

        public BindingManagerTests()
        {
            manager = Pages.Manager(new Page(), table);
        }

        [Fact]
        public void NavigatesTheRows()
        {
            Assert.True(manager.Enabled);
            Assert.Equal("All", manager["Name"]);
            // Find returns the row's position, not its key: ID 3 sits at position 2.
            Assert.Equal(2, manager.Find(3));
            Assert.Equal("Vegetables", manager["Name"]);
            Assert.True(manager.Exist(4));
            Assert.False(manager.Exist(99));
            manager.MoveNext();
            Assert.Equal("Apples", manager["Name"]);
            // MoveNext on the last row stays there, so Apples is read a second time.
            manager.MoveNext();
            Assert.Equal("Apples", manager["Name"]);
            manager.MovePrevious();
            Assert.Equal("Vegetables", manager["Name"]);
            manager.MoveFirst();
            Assert.Equal(1, manager["ID"]);
            manager.MoveLast();
            Assert.Equal(4, manager["ID"]);
            Assert.Equal(4, manager.Count);
        }

        [Fact]
        public void MovesWithoutRowsLeaveTheManagerAsItIs()
        {
            baBindingManager unfetched = new baBindingManager();
            new Page().Controls.Add(unfetched);
            // A manager with no data source reports -1 from Find and null for any column.
            Assert.Equal(-1, unfetched.Find(1));
            Assert.Null(unfetched["Name"]);

            // With the table emptied, the moves find no row and the current values stay as they
            // were.
            table.Rows.Clear();
            manager.MoveFirst();
            manager.MoveLast();
            Assert.Equal("All", manager["Name"]);
        }

        [Fact]
        public void ConfirmedChangesReachTheTableAndRaiseTheirEvents()
        {
            string confirmed = "";
            manager.AddConfirmed += (s, e) => confirmed += "add " + e.BindingManager["Name"] + ";";
            manager.EditConfirmed += (s, e) => confirmed += "edit " + e.BindingManager["Name"] + ";";
            manager.DeleteConfirmed += (s, e) => confirmed += "delete " + e.BindingManager["ID"] + ";";

            manager.TransactionState = TransactionStateKind.Adding;
            // Adding starts an empty current row, so Name reads null until it is set.
            Assert.Null(manager["Name"]);
            manager["ParentID"] = 1;
            manager["Name"] = "Grain";
            // DoneUpdate writes the new row into the table and raises AddConfirmed while the row
            // is still current.
            manager.TransactionState = TransactionStateKind.DoneUpdate;
            Assert.Equal(5, table.Rows.Count);
            Assert.Equal("Grain", manager["Name"]);
            Assert.Equal(10, manager["ID"]);

            manager.Find(2);
            manager.TransactionState = TransactionStateKind.Editing;
            manager["Name"] = "Fruits";
            manager.TransactionState = TransactionStateKind.DoneUpdate;
            Assert.Equal("Fruits", table.Rows.Find(2)["Name"]);

            manager.Find(4);
            manager.TransactionState = TransactionStateKind.Deleting;
            manager.TransactionState = TransactionStateKind.DoneUpdate;
            Assert.Null(table.Rows.Find(4));
            // The events fire in the order of the confirmations, and DeleteConfirmed still reads
            // the deleted row's ID.
            Assert.Equal("add Grain;edit Fruits;delete 4;", confirmed);
        }

        [Fact]
        public void UndoGoesBackToTheSavedRow()
        {
            manager.Find(3);
            manager.TransactionState = TransactionStateKind.Editing;
            manager["Name"] = "Greens";
            Assert.Equal("Vegetables", manager.Original["Name"]);
            // Undo restores both the manager's current values and the table row.
            manager.TransactionState = TransactionStateKind.Undo;
            Assert.Equal("Vegetables", manager["Name"]);
            Assert.Equal("Vegetables", table.Rows.Find(3)["Name"]);

            manager.TransactionState = TransactionStateKind.Adding;
            manager["Name"] = "Grain";
            // Undo of an add drops the new row and returns to the row that was current before, ID
            // 3.
            manager.TransactionState = TransactionStateKind.Undo;
            Assert.Equal(3, manager["ID"]);
            Assert.Equal(4, table.Rows.Count);
        }

        /// <summary>
        /// The page's part in a postback: track, save and load the ViewState
        /// </summary>
        private class PostedManager : baBindingManager
        {
            public string Save()
            {
                // SaveViewState, LoadViewState and TrackViewState are protected members of
                // Control, hence this subclass; ObjectStateFormatter turns the state into a string
                // as a page would.
                return new ObjectStateFormatter().Serialize(SaveViewState());
            }

            public void Restore(string state)
            {
                // Tracking is turned on before loading, in the same order a page uses.
                TrackViewState();
                LoadViewState(new ObjectStateFormatter().Deserialize(state));
            }

            public void Track()
            {
                TrackViewState();
            }
        }

        [Fact]
        public void CurrentRowAndStateSurviveAPostBack()
        {
            PostedManager before = new PostedManager();
            new Page().Controls.Add(before);
            // ASP.NET records ViewState changes only after tracking starts, so this call must come
            // before the edits that have to survive.
            before.Track();
            before.DataSource = new CategoryTable();
            before.DefaultTransactionState = TransactionStateKind.Browsing;
            before.Find(3);
            before.TransactionState = TransactionStateKind.Editing;
            before["Name"] = "Greens";

            PostedManager after = new PostedManager();
            new Page().Controls.Add(after);
            // The restored manager gets a fresh table, so the edited name it shows comes from the
            // ViewState alone.
            after.DataSource = new CategoryTable();
            after.Restore(before.Save());
            Assert.Equal(TransactionStateKind.Editing, after.TransactionState);
            Assert.Equal("Greens", after["Name"]);
            after.Bind();
            // Binding after the restore keeps the Editing state, and the following Undo still
            // finds the name saved before the edit.
            Assert.Equal(TransactionStateKind.Editing, after.TransactionState);
            after.TransactionState = TransactionStateKind.Undo;
            Assert.Equal("Vegetables", after["Name"]);
        }
    }
}
