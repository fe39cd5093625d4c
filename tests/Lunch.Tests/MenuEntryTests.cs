/*
 * Drives the menu tab as a user would, setting the editor controls and calling handlers in click
 * order. Each step is checked against the stored menus, and a restart on the same file checks the
 * grid. One theory reads a price back through the grid in two cultures. Another shows that a save
 * without supplier, location or interval only warns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Application.Repositories;
using Fentevo.Domain.Lunch;
using Xunit;

namespace Lunch.Tests
{
    public class MenuEntryTests
    {
        [Fact]
        public void NewCopyEditAndRemoveAMenuAndSeeItAfterARestart()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Click("btnNewLunch_Click");
                app.Get<DateTimePicker>("dtpMenuDate").Value = new DateTime(2026, 12, 16);
                app.Get<ComboBox>("cbSupplierMenu").SelectedItem = "Kitchen Central";
                app.Get<ComboBox>("cbbMenuLocation").SelectedItem = "Main canteen";
                app.Get<ComboBox>("cbbMenuInterval").SelectedItem = "Early lunch";
                app.Get<NumericUpDown>("nudMenuPrice").Value = 8.40m;
                app.Get<TextBox>("tbxMenuTitle").Text = "Menu 3";
                app.Get<TextBox>("tbMenuDescription").Text = "Grilled fish";
                app.Click("btnAddSaveLunch_Click");

                LunchMenu added = DataStore.Data.Menus.Single(m => m.LunchDesc == "Grilled fish");
                // The chosen names map to supplier 1, place 1 and interval 2 in the shipped data.
                Assert.Equal(new object[] { new DateTime(2026, 12, 16), 1, 1, 2, 8.40m, "Menu 3" }, new object[] { added.Date, added.SupplierId, added.PlaceId, added.IntervalId, added.Price, added.Title });

                // Copy: a row click fills the editor, Copy switches to adding, Save stores the copy.
                int row = app.SelectRow("dgvMenus", 5, "Grilled fish");
                app.Call("dgvMenus_CellClick", app.Get<DataGridView>("dgvMenus"), new DataGridViewCellEventArgs(0, row));
                app.Click("btnCopyLunch_Click");
                app.Get<DateTimePicker>("dtpMenuDate").Value = new DateTime(2026, 12, 17);
                app.Click("btnAddSaveLunch_Click");
                // The original and the copy both match, because Copy kept the editor's price and
                // only the date changed.
                Assert.Equal(2, DataStore.Data.Menus.Count(m => m.LunchDesc == "Grilled fish" && m.Price == 8.40m));

                // Edit (double click on the row), then Save updates the same menu.
                row = app.SelectRow("dgvMenus", 0, new DateTime(2026, 12, 17).ToString());
                app.Call("dgvMenus_CellDoubleClick", app.Get<DataGridView>("dgvMenus"), new DataGridViewCellEventArgs(0, row));
                app.Get<TextBox>("tbMenuDescription").Text = "Grilled trout";
                app.Click("btnAddSaveLunch_Click");
                // Single shows that Save updated the copy in place rather than adding another
                // menu.
                Assert.Equal(new DateTime(2026, 12, 17), DataStore.Data.Menus.Single(m => m.LunchDesc == "Grilled trout").Date);

                // Remove the first one.
                app.SelectRow("dgvMenus", 5, "Grilled fish");
                app.Click("btnRemoveLunch_Click");
                Assert.DoesNotContain(DataStore.Data.Menus, m => m.LunchDesc == "Grilled fish");
                Assert.Empty(app.Messages);

                using (LunchApp restarted = app.Restart())
                {
                    DataGridView grid = restarted.Get<DataGridView>("dgvMenus");
                    // The shipped data has 5 menus. Adding gives 6, copying gives 7, editing keeps
                    // 7 and removing gives 6.
                    Assert.Equal(6, grid.Rows.Count);
                    Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[5].Value == "Grilled trout" && (string)r.Cells[2].Value == "Main canteen" && (string)r.Cells[3].Value == "Early lunch");
                }
            }
        }

        /// <summary>The grid shows the price in the current culture; copy, edit and a row click read it back.</summary>
        [Theory]
        [InlineData("en-GB")]
        [InlineData("sl-SI")]
        public void APriceSurvivesARowClickCopyAndEditInAnyCulture(string culture)
        {
            using (LunchApp app = new LunchApp(culture: culture))
            {
                NumericUpDown price = app.Get<NumericUpDown>("nudMenuPrice");
                DataGridView grid = app.Get<DataGridView>("dgvMenus");
                int row = app.SelectRow("dgvMenus", 5, "Beef goulash");
                // 7.20m keeps its two decimals, so the cell reads "7.20 €" in en-GB and "7,20 €"
                // in sl-SI.
                Assert.Equal(7.20m.ToString() + " €", grid.Rows[row].Cells[6].Value);

                app.Call("dgvMenus_CellClick", grid, new DataGridViewCellEventArgs(0, row));
                Assert.Equal(7.20m, price.Value);
                // Zeroing the editor shows that Copy takes the price from the row again rather
                // than keeping the editor's value.
                price.Value = 0;
                app.Click("btnCopyLunch_Click");
                Assert.Equal(7.20m, price.Value);
                app.Click("btnIgnoreChanges_Click");

                row = app.SelectRow("dgvMenus", 5, "Beef goulash");
                // The Edit button here, instead of a double click, opens the same row for editing.
                app.Click("btnEditMenu_Click");
                app.Get<TextBox>("tbxMenuTitle").Text = "Menu 9";
                app.Click("btnAddSaveLunch_Click");
                // A title-only edit leaves the parsed price unchanged.
                Assert.Equal(7.20m, DataStore.Data.Menus.Single(m => m.LunchDesc == "Beef goulash").Price);
                Assert.Empty(app.Messages);
            }
        }

        [Theory]
        [InlineData("cbSupplierMenu", "Choose a supplier")]
        [InlineData("cbbMenuLocation", "Choose a location")]
        [InlineData("cbbMenuInterval", "Choose an interval")]
        public void SavingAMenuWithoutSupplierLocationOrIntervalWarns(string emptyCombo, string warning)
        {
            using (LunchApp app = new LunchApp())
            {
                app.Click("btnNewLunch_Click");
                app.Get<ComboBox>("cbSupplierMenu").SelectedItem = "Kitchen Central";
                app.Get<ComboBox>("cbbMenuLocation").SelectedItem = "Main canteen";
                app.Get<ComboBox>(emptyCombo).SelectedIndex = -1;
                app.Click("btnAddSaveLunch_Click");
                // A single entry shows that one save opens exactly one warning box.
                Assert.Equal(new[] { "Warning: " + warning }, app.Messages);
                // The count is the shipped 5, so nothing was stored.
                Assert.Equal(5, DataStore.Data.Menus.Count);
            }
        }
    }
}
