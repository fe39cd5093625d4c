/*
 * Checks what LoadData fills in from the shipped data file, for a super user and for a user tied
 * to one supplier.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Lunch.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadDataFillsTheTabsFromTheDataFile()
        {
            using (LunchApp app = new LunchApp())
            {
                Assert.Equal(new object[] { "Kitchen Central", "Bistro Green" }, app.Get<ComboBox>("cbSupplierMenu").Items.Cast<object>());
                Assert.Equal(new object[] { "All locations", "Main canteen", "Office cafe", "Warehouse" }, app.Get<ComboBox>("cbReportLocation").Items.Cast<object>());
                Assert.Equal(3, app.Get<System.Collections.Generic.List<Fentevo.Domain.Interval>>("lunchIntervals").Count);
                Assert.Equal(6, app.Get<ListBox>("lbxUsersSelect").Items.Count);
                Assert.Equal(6, app.Get<System.Collections.Generic.List<Fentevo.Domain.Department>>("allDepartments").Count);
                Assert.Equal(3, app.Get<System.Collections.Generic.List<Fentevo.Domain.UserList>>("userList").Count);
                Assert.Equal(5, app.Get<DataGridView>("dgvMenus").Rows.Count);
                // A super user sees five tabs, with Export last.
                Assert.Equal(5, app.Form.tbcMainForm.TabPages.Count);
                Assert.Equal("Export", app.Form.tbcMainForm.TabPages[4].Text);
            }
        }

        [Fact]
        public void WithoutSuperUserTheSettingsTabIsGoneAndOnlyTheOwnSupplierShows()
        {
            using (LunchApp app = new LunchApp(isSuperHero: false, supplierId: 2))
            {
                // Removing Settings leaves four tabs, which moves Export to index 3. Supplier 2
                // narrows the supplier list to one entry and the menu grid to one row.
                Assert.Equal(4, app.Form.tbcMainForm.TabPages.Count);
                Assert.Equal("Export", app.Form.tbcMainForm.TabPages[3].Text);
                Assert.Equal(new object[] { "Bistro Green" }, app.Get<ComboBox>("cbSupplierMenu").Items.Cast<object>());
                Assert.Equal(1, app.Get<DataGridView>("dgvMenus").Rows.Count);
            }
        }
    }
}
