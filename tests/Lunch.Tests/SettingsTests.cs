/*
 * Changes the settings tab through its handlers. It links a timetable to a place and removes it,
 * adds and removes an arrival time whose picker bounds follow the chosen interval, and checks that
 * adding without a timetable only warns. Each step is checked in the stored data and in the grid
 * the form refreshes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Application.Repositories;
using Xunit;

namespace Lunch.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AddAndRemoveATimetableOnAPlace()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Get<ComboBox>("chbSettingsLocation").SelectedItem = "Warehouse";
                app.Get<ComboBox>("chbSettingsTimetable").SelectedItem = "Weekend";
                app.Click("btnSettingsAddLocationData_Click");
                Assert.Contains(DataStore.Data.PlaceTimetables, pt => pt.PlaceId == 3 && pt.TimetableId == 3);
                // The shipped 3 place–timetable links plus the new one.
                Assert.Equal(4, app.Get<DataGridView>("dgvSettingsLocationTimetable").Rows.Count);

                DataGridView grid = app.Get<DataGridView>("dgvSettingsLocationTimetable");
                // The current cell is set directly on the row whose column 1 reads "Weekend".
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "Weekend").Cells[0];
                app.Click("btnSettingsRemoveTimetableOnPlace_Click");
                Assert.DoesNotContain(DataStore.Data.PlaceTimetables, pt => pt.TimetableId == 3);
                Assert.Equal(3, grid.Rows.Count);
            }
        }

        [Fact]
        public void AddAndRemoveAnArrivalScheduleWithinTheInterval()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Get<ComboBox>("cbbSchedulePlace").SelectedItem = "Main canteen";
                app.Get<ComboBox>("cbbScheduleInterval").SelectedItem = "Early lunch";
                DateTimePicker arrival = app.Get<DateTimePicker>("dtpScheduleArrival");
                // Changing the interval moves the picker bounds: Early lunch ends at 11:30, and
                // Lunch spans 11:00 to 14:00.
                Assert.Equal(new TimeSpan(11, 30, 0), arrival.MaxDate.TimeOfDay);
                app.Get<ComboBox>("cbbScheduleInterval").SelectedItem = "Lunch";
                Assert.Equal(new TimeSpan(11, 0, 0), arrival.MinDate.TimeOfDay);
                Assert.Equal(new TimeSpan(14, 0, 0), arrival.MaxDate.TimeOfDay);
                // 11:00 plus 45 minutes is 11:45, stored as 11 × 60 + 45 = 705 minutes.
                arrival.Value = arrival.MinDate.AddMinutes(45);
                app.Click("btnAddSchedule_Click");
                Assert.Contains(DataStore.Data.Schedules, s => s.PlaceId == 1 && s.IntervalId == 1 && s.Minutes == 705);

                app.SelectRow("dgvSettingsSchedules", 2, "11:45");
                app.Click("btnRemoveSchedule_Click");
                Assert.DoesNotContain(DataStore.Data.Schedules, s => s.Minutes == 705);
                // The grid is back to 3 rows after the removal.
                Assert.Equal(3, app.Get<DataGridView>("dgvSettingsSchedules").Rows.Count);
            }
        }

        [Fact]
        public void AddingWithoutATimetableWarns()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Get<ComboBox>("chbSettingsTimetable").SelectedIndex = -1;
                app.Click("btnSettingsAddLocationData_Click");
                Assert.Equal(new[] { "Warning: Choose a timetable" }, app.Messages);
                // The shipped count of 3 shows that nothing was added.
                Assert.Equal(3, DataStore.Data.PlaceTimetables.Count);
            }
        }
    }
}
