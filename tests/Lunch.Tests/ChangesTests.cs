/*
 * Drives the lunch-changes controls of a LunchApp and checks the result in DataStore.Data and in
 * the messages shown. Choose fills in place, interval, date, target kind and selected rows. A test
 * then picks an entry of cbChangeChosenLunch and clicks the ordered and eaten handlers. OrderedBy
 * reads back who ordered a given menu on 15 Dec 2026. Each test opens its own LunchApp in a using
 * block, and the expected ids assume the data that LunchApp starts with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Application.Repositories;
using Fentevo.Domain.Lunch;
using Xunit;

namespace Lunch.Tests
{
    public class ChangesTests
    {
        /// <summary>Chooses place Main canteen, interval Lunch, 15 Dec 2026, who (0 users, 1 departments, 2 user lists) and the rows named.</summary>
        private static void Choose(LunchApp app, int who, bool subdepartments, params string[] rows)
        {
            app.Get<ComboBox>("cbLocationChanges").SelectedItem = "Main canteen";
            app.Get<ComboBox>("cbLunchChange").SelectedItem = "Lunch";
            app.Get<DateTimePicker>("dtpChangesDate").Value = new DateTime(2026, 12, 15);
            // The target kind is set before rows are selected, because the names looked up below
            // must be rows of that kind, such as department names when who is 1.
            app.Get<ComboBox>("cbUserChange").SelectedIndex = who;
            app.Get<CheckBox>("chbUsersUseSubdepartments").Checked = subdepartments;
            ListBox list = app.Get<ListBox>("lbxUsersSelect");
            // Clears any earlier selection so that only the named rows count; a name not in the
            // list gives index -1, and SetSelected then throws.
            list.ClearSelected();
            foreach (string row in rows)
                list.SetSelected(list.Items.IndexOf(row), true);
        }

        private static int[] OrderedBy(int menuId)
        {
            // Matches Date to midnight of 15 Dec exactly and sorts the ids, so Assert.Equal can
            // compare them in order with sorted expectations.
            return DataStore.Data.Meals.Where(m => m.Date == new DateTime(2026, 12, 15) && m.OrderedMenuId == menuId).Select(m => m.UserId).OrderBy(i => i).ToArray();
        }

        /// <summary>
        /// With who 1, "Production" alone orders for nobody, while with subdepartments checked it
        /// covers users 1, 2, 3 and 6; "- Assembly" gives only user 1.
        /// </summary>
        [Theory]
        [InlineData(0, false, new[] { "Zupan Maja", "Kovac Petra" }, new[] { 3, 5 })]
        [InlineData(1, false, new[] { "- Assembly" }, new[] { 1 })]
        [InlineData(1, false, new[] { "Production" }, new int[0])]
        [InlineData(1, true, new[] { "Production" }, new[] { 1, 2, 3, 6 })]
        [InlineData(2, false, new[] { "Night crew" }, new[] { 2, 6 })]
        public void OrderAndAteForUsersDepartmentsAndUserLists(int who, bool subdepartments, string[] rows, int[] users)
        {
            using (LunchApp app = new LunchApp())
            {
                Choose(app, who, subdepartments, rows);
                ComboBox menu = app.Get<ComboBox>("cbChangeChosenLunch");
                // Index 0 is the cancel entry and index 1 is Beef goulash, which OrderedBy(3)
                // shows to be menu 3.
                Assert.Equal(new object[] { "Cancel ordered Lunch", "Beef goulash" }, menu.Items.Cast<object>());
                menu.SelectedIndex = 1;
                app.Click("btnOrdered_Click");
                // User 1 is expected among menu 3's orders whatever is selected, so the expected
                // set is the chosen users plus 1; for "- Assembly" that is just {1}.
                Assert.Equal(users.Union(new[] { 1 }).OrderBy(i => i), OrderedBy(3));

                app.Click("btnEaten_Click");
                // Eaten marks only the chosen users with actual menu 3 and status VoteForMeal, so
                // user 1 appears here only when chosen.
                Assert.Equal(users, DataStore.Data.Meals.Where(m => m.ActualMenuId == 3 && m.Status == LunchUserSelectedMeal.LunchStatus.VoteForMeal).Select(m => m.UserId).OrderBy(i => i));
                Assert.Equal(new[] { "Notification: Changed ordered lunch for selected users", "Notification: Changed served lunch for selected users" }, app.Messages);
            }
        }

        [Fact]
        public void OrderAndAteForAMenuStoredWithATimeOfDay()
        {
            using (LunchApp app = new LunchApp())
            {
                // Menu 3 is moved to 11:30 on the same day, and the expectations stay as in the
                // midnight case, so the handlers must find the menu by calendar day.
                app.Get<List<LunchMenu>>("lunchMenus").Single(m => m.Id == 3).Date = new DateTime(2026, 12, 15, 11, 30, 0);
                Choose(app, 0, false, "Zupan Maja", "Kovac Petra");
                app.Get<ComboBox>("cbChangeChosenLunch").SelectedIndex = 1;
                app.Click("btnOrdered_Click");
                Assert.Equal(new[] { 1, 3, 5 }, OrderedBy(3));
                app.Click("btnEaten_Click");
                Assert.Equal(new[] { 3, 5 }, DataStore.Data.Meals.Where(m => m.ActualMenuId == 3).Select(m => m.UserId).OrderBy(i => i));
            }
        }

        [Fact]
        public void CancelAnOrder()
        {
            using (LunchApp app = new LunchApp())
            {
                Choose(app, 0, false, "Novak Ana");
                // Index 0 is the cancel entry.
                app.Get<ComboBox>("cbChangeChosenLunch").SelectedIndex = 0;
                app.Click("btnOrdered_Click");
                Assert.Empty(OrderedBy(3));
                // Cancelling removes the meal row itself: no meal of any menu is left on 15 Dec.
                Assert.DoesNotContain(DataStore.Data.Meals, m => m.Date == new DateTime(2026, 12, 15));
            }
        }

        [Fact]
        public void OrderingWithoutALocationWarns()
        {
            using (LunchApp app = new LunchApp())
            {
                Choose(app, 0, false, "Novak Ana");
                // The location is cleared after Choose, so both handlers see no place.
                app.Get<ComboBox>("cbLocationChanges").SelectedIndex = -1;
                app.Click("btnOrdered_Click");
                app.Click("btnEaten_Click");
                Assert.Equal(new[] { "Warning: Choose a location", "Warning: Choose a location" }, app.Messages);
                // The count of 7 meals is checked after both warnings, so neither click may add or
                // remove a meal.
                Assert.Equal(7, DataStore.Data.Meals.Count);
            }
        }
    }
}
