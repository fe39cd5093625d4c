/*
 * Event handlers for the lunch overview form: pricing a meal, cascading place-to-interval combo
 * boxes, filtering users, departments and user lists, editing lunch schedules, and building the
 * arrivals report. Most handlers turn a displayed name back into an id by searching cached lists
 * such as lunchPlaces, lunchIntervals and LocationData. Selecting a place fills an interval combo
 * and selects its first entry, which fires that combo's own handler; for schedules this sets the
 * arrival picker's range. The filter handlers rebuild list boxes together with a shared remap
 * array of ids. The report button reads ids through reportRemap, so the report filter must have
 * run before it.
 */
using System.Linq;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories;
using Fentevo.Application.Reports.Lunch;
using Fentevo.Application.Reports;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using System.Diagnostics;

namespace Lunch
{
    public partial class LunchOverviewForm : Form
    {
        /// <summary>
        /// Maps each row index of lbxReportUsers to the id of the user, department or user list
        /// shown there. Only tbxReportUsersFilter_TextChanged assigns it.
        /// </summary>
        private int[] reportRemap;
        /// <summary>
        /// Returns the price for one meal according to the pricing mode, or 0 when no mode branch
        /// sets a value or no menu matches.
        /// </summary>
        private decimal GetLunchPrice(List<LunchMenu> menus, LunchUserSelectedMeal meal, ReportBase.LunchPricingType pricingType)
        {
            decimal returnPrice = 0.00M;
            switch (pricingType)
            {
                case ReportBase.LunchPricingType.MenuBased:
                    // FirstOrDefault on the projected prices gives 0 when no menu has the meal's
                    // ActualMenuId.
                    returnPrice = menus.Where(m => m.Id == meal.ActualMenuId).Select(m => m.Price).ToArray().FirstOrDefault();
                    break;
                case ReportBase.LunchPricingType.MinPrice:
                    // The date match is exact DateTime equality, so the time part counts too.
                    // Among that day's menus this takes the price of the one with the lowest Id,
                    // not the lowest price.
                    returnPrice = menus.Where(m => m.Date == meal.Date).OrderBy(m => m.Id).Select(m => m.Price).FirstOrDefault();
                    break;
                case ReportBase.LunchPricingType.MinPriceReverse:
                    // Same date match; takes the price of the menu with the highest Id that day.
                    returnPrice = menus.Where(m => m.Date == meal.Date).OrderByDescending(m => m.Id).Select(m => m.Price).FirstOrDefault();
                    break;
                case ReportBase.LunchPricingType.MaxPrice:
                    // Sorting by price ascending and taking the first gives the smallest price of
                    // the day; for prices 5.00 and 7.50 the result is 5.00.
                    returnPrice = menus.Where(m => m.Date == meal.Date).OrderBy(m => m.Price).Select(m => m.Price).FirstOrDefault();
                    break;
                case ReportBase.LunchPricingType.MaxPriceReverse:
                    // Descending price order gives the largest; for prices 5.00 and 7.50 the
                    // result is 7.50.
                    returnPrice = menus.Where(m => m.Date == meal.Date).OrderByDescending(m => m.Price).Select(m => m.Price).FirstOrDefault();
                    break;
                case ReportBase.LunchPricingType.SpecialLunch:
                    // A meal with no actual menu uses the missed value. Otherwise a meal with an
                    // actual menu but no ordered menu uses the unordered value. Any other special
                    // lunch stays at 0.
                    if (meal.ActualMenuId == 0)
                    {
                        // Decimal.Parse uses the current culture and throws FormatException if the
                        // stored setting is not a number.
                        returnPrice = Decimal.Parse(SettingsRepository.GetValue("valueOfMissedSpecialLunch", "0,00")); //valueOfMissedSpecialLunch
                    }
                    else if (meal.OrderedMenuId == 0)
                    {
                        returnPrice = Decimal.Parse(SettingsRepository.GetValue("valueOfUnorderedSpecialLunch", "0,00")); //valueOfUnorderedSpecialLunch
                    }
                    break;
            }
            return returnPrice;
        }

        private void cbSupplierMenu_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The location list is rebuilt from every entry in lunchPlaces; which supplier is
            // selected is not read here.
            if (cbSupplierMenu.SelectedIndex > -1)
            {
                if (lunchPlaces != null)
                {
                    cbbMenuLocation.Items.Clear();
                    foreach (Place place in lunchPlaces)
                    {
                        cbbMenuLocation.Items.Add(place.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Refills the menu interval combo with the intervals of the chosen place's timetable:
        /// place name, then LocationData entry, then TimetableId, then its TimetableIntervals, then
        /// each Interval loaded from the repository.
        /// </summary>
        private void cbbMenuLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbbMenuLocation.SelectedIndex >= 0)
            {
                if (LocationData != null)
                {
                    // Places are matched by display name, so the first place with that name wins
                    // if names repeat.
                    Place lunchPlace = lunchPlaces.Where(p => p.Name == cbbMenuLocation.Text).FirstOrDefault();

                    if (lunchPlace != null)
                    {

                        if (LocationData.Where(ld => ld.PlaceId == lunchPlace.Id).FirstOrDefault() != null)
                        {

                            int timetableId = LocationData.Where(ld => ld.PlaceId == lunchPlace.Id).FirstOrDefault().TimetableId;

                            List<TimetableInterval> currIntervals = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();

                            // placeIntervals is a field that cbbSchedulePlace_SelectedIndexChanged
                            // also replaces, so it holds whichever place was picked last on either
                            // tab.
                            placeIntervals = new List<Interval>();
                            foreach (TimetableInterval ti in currIntervals)
                            {
                                // One repository call per interval id, in the order the timetable
                                // links are listed.
                                placeIntervals.Add(TimetablesRepository.GetInterval(ti.IntervalId));
                            }

                            cbbMenuInterval.Items.Clear();
                            foreach (var interval in placeIntervals)
                            {
                                cbbMenuInterval.Items.Add(interval.Name);
                            }

                            if (cbbMenuInterval.Items.Count > 0)
                            {
                                // Selecting the first interval keeps the combo from being left
                                // empty after a place change and raises its SelectedIndexChanged.
                                cbbMenuInterval.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        private void dgvMenus_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A mouse-up that leaves no selected row turns off the menu entry controls and all
            // three edit buttons.
            if ((sender as DataGridView).SelectedRows.Count == 0)
            {
                DisableMenuEntryOptions();
                btnAddSaveLunch.Enabled = false;
                btnIgnoreChanges.Enabled = false;
                btnRemoveLunch.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the lunch choices for the chosen date, location and shift. Index 0 is always
        /// the translated cancel entry and menu descriptions follow it.
        /// </summary>
        private void dtpChangesDate_ValueChanged(object sender, EventArgs e)
        {
            cbChangeChosenLunch.Items.Clear();
            cbChangeChosenLunch.Items.Add(TranslationManager.Translate("lunch_cancel_ordered_lunch", "Cancel ordered Lunch", language));

            if (lunchMenus != null)
            {
                if (cbLocationChanges.Items.Count > 0 && cbLocationChanges.SelectedIndex >= 0)
                {
                    if (cbLunchChange.Items.Count > 0 && cbLunchChange.SelectedIndex >= 0)
                    {

                        // The place and interval are looked up by display name; if either name has
                        // no match, FirstOrDefault returns null and reading Id throws.
                        int locationId = lunchPlaces.Where(lp => lp.Name == cbLocationChanges.Text).FirstOrDefault().Id;

                        int intervalId = lunchIntervals.Where(li => li.Name == cbLunchChange.Text).FirstOrDefault().Id;

                        // Only the date parts are compared here, so a menu dated 12:00 on the same
                        // day as the picker still matches.
                        List<LunchMenu> filteredMenu = lunchMenus.Where(lm => lm.Date.Date == dtpChangesDate.Value.Date && lm.IntervalId == intervalId && lm.PlaceId == locationId).ToList();

                        foreach (var menu in filteredMenu)
                        {
                            cbChangeChosenLunch.Items.Add(menu.LunchDesc);
                        }
                    }
                }
            }

            // Index 0 always exists because the cancel entry is added first, even when no menu
            // matches.
            cbChangeChosenLunch.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds lbxUsersSelect from the items whose name contains the filter text, ignoring
        /// case. cbUserChange chooses between users, departments and lists (indices 0 to 2). remap
        /// holds ids in list-box order.
        /// </summary>
        private void tbxChangesFilterUsers_TextChanged(object sender, EventArgs e)
        {
            int i = 0;

            switch (cbUserChange.SelectedIndex)
            {
                case 0://users
                    if (lunchUsers != null && lunchUsers.Count > 0)
                    {
                        lbxUsersSelect.Items.Clear();

                        List<User> filteredUsers = lunchUsers.Where(lu => lu.LastAndFirstName.ToLower().Contains(tbxChangesFilterUsers.Text.ToLower())).ToList();

                        // remap is replaced with an array of the exact match count, so index i of
                        // the list box maps to remap[i].
                        remap = new int[filteredUsers.Count];

                        foreach (var user in filteredUsers)
                        {
                            lbxUsersSelect.Items.Add(user.LastAndFirstName);
                            remap[i++] = user.Id;
                        }
                    }
                    break;
                case 1://deps
                    if(departments != null && departments.Count > 0)
                    {
                        lbxUsersSelect.Items.Clear();

                        // The guard checks departments but the filter runs over allDepartments.
                        // remap is only sized here; LoadFilteredDepartmentsToList fills the list
                        // box from the same text.
                        List<Department> filteredDepartments = allDepartments.Where(dp => dp.Name.ToLower().Contains(tbxChangesFilterUsers.Text.ToLower())).ToList();

                        remap = new int[filteredDepartments.Count];

                        LoadFilteredDepartmentsToList(ref lbxUsersSelect, tbxChangesFilterUsers.Text);
                    }
                    break;
                case 2://lists
                    if (userList != null && userList.Count > 0)
                    {
                        lbxUsersSelect.Items.Clear();

                        List<UserList> filteredUserlist = userList.Where(ul => ul.Name.ToLower().Contains(tbxChangesFilterUsers.Text.ToLower())).ToList();

                        remap = new int[filteredUserlist.Count];

                        foreach (var list in filteredUserlist)
                        {
                            lbxUsersSelect.Items.Add(list.Name);
                            remap[i++] = list.Id;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same filtering as the changes tab, but cbReportUsers starts at index 1, so index 0 runs
        /// no case and leaves the list empty.
        /// </summary>
        private void tbxReportUsersFilter_TextChanged(object sender, EventArgs e)
        {
            lbxReportUsers.Items.Clear();

            int i = 0;

            switch (cbReportUsers.SelectedIndex)
            {
                case 1://users
                    if (lunchUsers != null && lunchUsers.Count > 0)
                    {
                        List<User> filteredUsers = lunchUsers.Where(u => u.LastAndFirstName.ToLower().Contains(tbxReportUsersFilter.Text.ToLower())).ToList();

                        // For the filter "an", the users "Hansen Ana" and "Berg Jan" both match,
                        // giving remap two entries with their ids in the same order as the rows.
                        remap = new int[filteredUsers.Count];

                        foreach (var user in filteredUsers)
                        {
                            lbxReportUsers.Items.Add(user.LastAndFirstName);
                            remap[i++] = user.Id;
                        }
                    }
                    break;
                case 2://deps
                    if (departments != null && departments.Count > 0)
                    {
                        List<Department> filteredDepartments = allDepartments.Where(dp => dp.Name.ToLower().Contains(tbxReportUsersFilter.Text.ToLower())).ToList();

                        remap = new int[filteredDepartments.Count];

                        LoadFilteredDepartmentsToList(ref lbxReportUsers, tbxReportUsersFilter.Text);
                    }
                    break;
                case 3://lists
                    if (userList != null && userList.Count > 0)
                    {
                        List<UserList> filteredUserlist = userList.Where(ul => ul.Name.ToLower().Contains(tbxReportUsersFilter.Text.ToLower())).ToList();

                        remap = new int[filteredUserlist.Count];

                        foreach (var list in filteredUserlist)
                        {
                            lbxReportUsers.Items.Add(list.Name);
                            remap[i++] = list.Id;
                        }
                    }
                    break;
                default:
                    break;
            }

            // The array is shared by reference. When no case runs, reportRemap takes whatever
            // remap last held, which may have been built by the changes filter.
            reportRemap = remap;
        }

        /// <summary>
        /// Limits the arrival picker to today's window of the chosen interval and moves its value
        /// to the window start.
        /// </summary>
        private void cbbScheduleInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbbScheduleInterval.SelectedIndex >= 0)
            {
                if (lunchIntervals != null)
                {

                    int hh = 0;
                    int mm = 0;
                    int hh1 = 0;
                    int mm1 = 0;

                    /*******Namjestanje  moguceg opsega vremena dolaska */

                    Interval currInterval = lunchIntervals.FirstOrDefault(li => li.Name == cbbScheduleInterval.Text);
                    // The bounds are widened first because DateTimePicker throws if a new MinDate
                    // is later than the current MaxDate, or a new MaxDate is earlier than the
                    // current MinDate.
                    dtpScheduleArrival.MinDate = DateTimePicker.MinimumDateTime;
                    dtpScheduleArrival.MaxDate = DateTimePicker.MaximumDateTime;

                    // StartMin counts minutes from midnight: 690 gives hh = 11 and mm = 30.
                    hh = currInterval.StartMin / 60;
                    mm = currInterval.StartMin % 60;

                    DateTime now = DateTime.Now;
                    dtpScheduleArrival.MinDate = new DateTime(now.Year, now.Month, now.Day, hh, mm, 0);

                    hh1 = currInterval.StopMin / 60;
                    mm1 = currInterval.StopMin % 60;

                    // If the stop time is not after the start, the interval is taken to cross
                    // midnight. For example, start 690 and stop 60 give 11:30 today to 01:00
                    // tomorrow.
                    if (hh1 > hh || (hh == hh1 && mm1 > mm))
                    {
                        dtpScheduleArrival.MaxDate = new DateTime(now.Year, now.Month, now.Day, hh1, mm1, 0);
                    }
                    else
                    {
                        DateTime tomorrow = now.AddDays(1);
                        dtpScheduleArrival.MaxDate = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, hh1, mm1, 0); //beskonacan lunch znaci da odi do jutra najmanje
                    }

                    // Starting at MinDate keeps the value inside the new range.
                    dtpScheduleArrival.Value = dtpScheduleArrival.MinDate;
                }
            }
        }


        private void cbbSchedulePlace_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbbSchedulePlace.SelectedIndex >= 0 || lunchIntervals != null)
            {
                // Mirrors cbbMenuLocation_SelectedIndexChanged for the schedule tab. Selecting the
                // first interval at the end triggers the arrival range update.
                Place lunchPlace = lunchPlaces.FirstOrDefault(lp => lp.Name == cbbSchedulePlace.Text);

                if (LocationData != null && lunchPlace != null)
                {
                    if (LocationData.FirstOrDefault(ld => ld.PlaceId == lunchPlace.Id) != null)
                    {
                        int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == lunchPlace.Id).TimetableId;

                        List<TimetableInterval> currIntervals = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList<TimetableInterval>();

                        placeIntervals = new List<Interval>();
                        foreach (TimetableInterval ti in currIntervals)
                        {
                            placeIntervals.Add(TimetablesRepository.GetInterval(ti.IntervalId));
                        }

                        cbbScheduleInterval.Items.Clear();
                        foreach (var interval in placeIntervals)
                        {
                            cbbScheduleInterval.Items.Add(interval.Name);
                        }

                        if (cbbScheduleInterval.Items.Count > 0)
                        {
                            cbbScheduleInterval.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a schedule from the selected place, interval and arrival time, then saves it.
        /// Names that match no cached entry make reading Id throw.
        /// </summary>
        private void btnAddSchedule_Click(object sender, EventArgs e)
        {
            LunchSchedule newSchedule = new LunchSchedule();

            int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbbSchedulePlace.Text).Id;
            newSchedule.PlaceId = placeId;

            int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == cbbScheduleInterval.Text).Id;
            newSchedule.IntervalId = intervalId;

            DateTime arTime = dtpScheduleArrival.Value;
            // Only the time of day is kept: 12:45 gives 765. The date is dropped, so an arrival of
            // 01:00 tomorrow is stored as 60.
            int minutes = (arTime.Hour * 60) + arTime.Minute;

            newSchedule.Minutes = minutes;

            // UpdateSchedules runs after the repository call so the grid and the schedules list
            // reflect the new entry.
            LunchSchedulesRepository.AddSchedule(newSchedule);

            UpdateSchedules();
        }

        /// <summary>
        /// Finds the schedule behind the current grid row by its place name, interval name and
        /// "hh:mm" arrival text, then removes the first schedule that matches all three.
        /// </summary>
        private void btnRemoveSchedule_Click(object sender, EventArgs e)
        {
            if(dgvSettingsSchedules.CurrentCell != null)
            {
                int currentRow = dgvSettingsSchedules.CurrentRow.Index;

                int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == dgvSettingsSchedules.Rows[currentRow].Cells[0].Value.ToString()).Id;
                int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == dgvSettingsSchedules.Rows[currentRow].Cells[1].Value.ToString()).Id;
                string[] arrival = dgvSettingsSchedules.Rows[currentRow].Cells[2].Value.ToString().Split(':');

                int hh = 0;
                int mm = 0;
                // Text that does not split into exactly two parts, or parts that TryParse rejects,
                // leave 0, which is midnight. For example, "12:45" gives 765.
                if(arrival.Length == 2)
                {
                    int.TryParse(arrival[0], out hh);
                    int.TryParse(arrival[1], out mm);
                }

                int scheduleminutes = (hh * 60) + mm;

                LunchSchedule ls = schedules.FirstOrDefault(sch => sch.PlaceId == placeId 
                                                                && sch.IntervalId == intervalId 
                                                                && sch.Minutes == scheduleminutes);

                // If no schedule matches, nothing is removed, but the grid is still refreshed.
                if (ls != null)
                {
                    LunchSchedulesRepository.RemoveSchedule(ls);
                }

                UpdateSchedules();
            }
        }

        /// <summary>
        /// Collects the report inputs from the form, generates the arrivals report and opens the
        /// resulting file.
        /// </summary>
        private void btnLunchReportsByArrivals_Click(object sender, EventArgs e)
        {
            if(!AllReportInputsSelected())
            {
                return;
            }

            List<int> reportUserIds = new List<int>();

            int cbReportUsersIndex = cbReportUsers.SelectedIndex;

            // Listbox indices are turned into ids through reportRemap, which is kept for the
            // report list when its filter is applied.
            foreach (int selectedIndex in lbxReportUsers.SelectedIndices)
            {
                // A selected index outside reportRemap, or a null reportRemap, throws here. This
                // loop is outside the try block below.
                reportUserIds.Add(reportRemap[selectedIndex]);
            }

            int supplierId = -1;

            // Index 0 means the user's own supplier only when isSuperHero is set; otherwise the
            // supplier is found by matching its displayed name in distributers.
            if(cbSuppliersReport.SelectedIndex == 0 && isSuperHero)
            {
                supplierId = supplierid;
            }
            else
            {
                supplierId = distributers.FirstOrDefault(x => x.Value == cbSuppliersReport.Text).Key;
            }

            Dictionary<int, List<int>> reportPlaceIntervalId = new Dictionary<int, List<int>>();

            // The same index-0 rule applies to locations. For a single place, the interval list
            // holds every shift in lbxLunchShift when none is selected, or else only the selected
            // shifts.
            if (cbReportLocation.SelectedIndex == 0 && isSuperHero)
            {
                reportPlaceIntervalId = GetPlaceIntervalsIfAll();
            }
            else
            {
                int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbReportLocation.Text).Id;
                reportPlaceIntervalId.Add(placeId, new List<int>());
                if(lbxLunchShift.SelectedItems.Count == 0)
                {
                    foreach(var item in lbxLunchShift.Items)
                    {
                        var lunchShiftId = lunchIntervals.FirstOrDefault(li => li.Name == item.ToString()).Id;
                        reportPlaceIntervalId[placeId].Add(lunchShiftId);
                    }
                }
                else
                {
                    foreach (var item in lbxLunchShift.SelectedItems)
                    {
                        var lunchShiftId = lunchIntervals.FirstOrDefault(li => li.Name == item.ToString()).Id;
                        reportPlaceIntervalId[placeId].Add(lunchShiftId);
                    }
                }
            }

            // Both casts rely on the combo items being in the same order as the enum members.
            FileFormat fileFormat = (FileFormat)cbReportFormat.SelectedIndex;

            LunchUserSelectedMeal.LunchUserReportUsers reportUsers = (LunchUserSelectedMeal.LunchUserReportUsers)cbReportUserTypeFilter.SelectedIndex;
            try
            {
                LunchOrdersByArrivalReport report = new LunchOrdersByArrivalReport();

                // The report receives the raw cbReportUsers index together with the ids, so the
                // ids mean users, departments or lists depending on that index.
                String fileName = report.GenerateReport(dtpDateFromReport.Value, dtpDateToReport.Value, reportPlaceIntervalId, cbReportUsersIndex, reportUserIds, chbReportsUseSubdepartments.Checked, supplierId, chbDetailedView.Checked, fileFormat, false, reportUsers);

                // The generator returns only a file name. The file is expected under the user's
                // Documents folder in Fentevo\Lunch reports. The shell (explorer.exe) opens it with
                // the program associated with its extension.
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fentevo", "Lunch reports", fileName);
                Process.Start("explorer.exe", fileName);
            }
            catch (Exception ex)
            {
                // Every failure in generating or opening the report ends up in this message box,
                // which shows the exception text.
                MessageBox.Show("Error while generating report !\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dgvMenus_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the header row, so a double-click there does not start an edit.
            if(e.RowIndex >= 0)
            {
                // Puts the editor into edit mode: save and ignore are enabled, and remove is
                // disabled while an edit is open.
                EditMenu();
                btnAddSaveLunch.Enabled = true;
                btnIgnoreChanges.Enabled = true;
                btnRemoveLunch.Enabled = false;

                MenuOperation = Operation.Edit;
                EnableMenuEntryOptions();
            }            
        }

        private void btnEditMenu_Click(object sender, EventArgs e)
        {
            // Same steps as the double-click, but failures are caught, shown with a translated
            // message and logged.
            try
            {
                EditMenu();
                btnAddSaveLunch.Enabled = true;
                btnIgnoreChanges.Enabled = true;
                btnRemoveLunch.Enabled = false;

                MenuOperation = Operation.Edit;
                EnableMenuEntryOptions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TranslationManager.Translate("lunch_error_while_editing_lunch", "Error while editing lunch menu", language), error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.Error, "Error while editing lunch", ex);
            }
        }
    }
}
