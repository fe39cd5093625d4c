/*
 * Handles the settings tab, which links lunch places to timetables, and the export tab, which
 * writes a CSV of what each user owes for lunch. Choosing an export location fills
 * lbxExportLunches with interval names and refreshes the placeIntervals field. btnMakeExport_Click
 * then turns the chosen users into ids through remap and the chosen interval names into ids
 * through lunchIntervals. It builds a map from place id to interval ids and passes it to
 * GenerateExport, which reads the selected meals, prices them per user and writes the file.
 * Places, timetables and intervals are matched by their display names throughout, so a duplicate
 * name resolves to the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Domain.Lunch;
using Fentevo.Application.Repositories.Lunch;
using System.Diagnostics;
using Fentevo.Application.Reports;
using Message = Fentevo.FentevoLib.Logger.Message;

namespace Lunch
{
    public partial class LunchOverviewForm : Form
    {
        #region SettingsTab

        /// <summary>
        /// Links the place and timetable chosen in the two settings combo boxes, after checking
        /// that neither is empty; each empty check shows a warning and stops.
        /// </summary>
        private void btnSettingsAddLocationData_Click(object sender, EventArgs e)
        {
            if (chbSettingsLocation.Text.Length < 1)
            {
                MessageBox.Show(chooseLocation, warning, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (chbSettingsTimetable.Text.Length < 1)
            {
                MessageBox.Show(chooseTimetable, warning, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Names are turned back into ids by taking the first entry with the same Name.
            int timetableId = timetables.FirstOrDefault(x => x.Name == chbSettingsTimetable.Text).Id;
            int placeIds = lunchPlaces.FirstOrDefault(p => p.Name == chbSettingsLocation.Text).Id;

            LunchPlaceData data = new LunchPlaceData();
            data.TimetableId = timetableId;
            data.PlaceId = placeIds;
            LunchLocationRepository.AddPlaceTimetable(data);

            // Called only after the repository write, so whatever it reloads already contains the
            // new link.
            UpdateSettings();
        }

        private void btnSettingsRemoveTimetableOnPlace_Click(object sender, EventArgs e)
        {
            // With no current cell in the grid, the click does nothing.
            if (dgvSettingsLocationTimetable.CurrentCell != null)
            {
                int rowToRemove = dgvSettingsLocationTimetable.CurrentCell.RowIndex;

                // Column 0 of the grid holds the place name and column 1 the timetable name; both
                // are mapped back to ids by name.
                int placeId = lunchPlaces.FirstOrDefault(p => p.Name == dgvSettingsLocationTimetable.Rows[rowToRemove].Cells[0].Value.ToString()).Id;
                int timetableId = timetables.FirstOrDefault(t => t.Name == dgvSettingsLocationTimetable.Rows[rowToRemove].Cells[1].Value.ToString()).Id;

                LunchLocationRepository.RemovePlaceTimetable(placeId, timetableId);
                UpdateSettings();
            }
        }
        #endregion
        

        #region ExportTab

        /// <summary>
        /// Rebuilds the list of selectable meal intervals for the chosen export location. Index 0,
        /// when isSuperHero is set, means every place in lunchPlaces.
        /// </summary>
        private void cbbExportLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            lbxExportLunches.Items.Clear();

            // In this branch placeIntervals is not reset first, so intervals from earlier calls
            // stay in it until Distinct runs at the end.
            if ((cbbExportLocation.SelectedIndex == 0) && (isSuperHero))
            {
                foreach (Place p in lunchPlaces)
                {
                    if (LocationData == null)
                        continue;

                    if (LocationData.Count <= 0)
                    {
                        continue;
                    }

                    // Places with no place–timetable link in LocationData are skipped.
                    if (LocationData.FirstOrDefault(ld => ld.PlaceId == p.Id) == null)
                    {
                        continue;
                    }

                    // Only the first timetable linked to the place is used; other timetables
                    // linked to the same place are ignored.
                    int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == p.Id).TimetableId;

                    List<TimetableInterval> allTimetableIntervals = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();

                    if (placeIntervals == null)
                        placeIntervals = new List<Interval>();

                    foreach (TimetableInterval ti in allTimetableIntervals)
                    {
                        Interval placeInterval = TimetablesRepository.GetInterval(ti.IntervalId);
                        // In the all-places list an entry reads "Place - Interval".
                        // btnMakeExport_Click does not read these entries in this mode; it calls
                        // GetPlaceIntervalsIfAll instead.
                        lbxExportLunches.Items.Add(p.Name + " - " + placeInterval.Name);
                        placeIntervals.Add(placeInterval);
                    }
                }

                if (placeIntervals == null)
                    placeIntervals = new List<Interval>();

                // Distinct uses Interval's own equality to drop repeated entries.
                placeIntervals = placeIntervals.Distinct().ToList();
            }
            else
            {

                // For a single place, placeIntervals is replaced only when the place exists and
                // has a timetable link; otherwise the list is left empty and placeIntervals keeps
                // its earlier contents.
                Place place = lunchPlaces.FirstOrDefault(p => p.Name == cbbExportLocation.Text);

                if (place != null)
                {
                    if (LocationData == null)
                        return;

                    if (LocationData.FirstOrDefault(ld => ld.PlaceId == place.Id) == null)
                    {
                        return;
                    }

                    int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == place.Id).TimetableId;

                    List<TimetableInterval> allTimetableIntervals = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();

                    placeIntervals = new List<Interval>();

                    foreach (TimetableInterval ti in allTimetableIntervals)
                    {
                        placeIntervals.Add(TimetablesRepository.GetInterval(ti.IntervalId));
                    }

                    //Dodao obroka u lbxExportLunches
                    foreach (Interval i in placeIntervals)
                    {
                        // Only interval names are listed here, which is what btnMakeExport_Click
                        // later looks up in lunchIntervals.
                        lbxExportLunches.Items.Add(i.Name);
                    }
                }
            }
        }
        /// <summary>
        /// Disables the same seven menu-entry controls that EnableMenuEntryOptions enables.
        /// </summary>
        private void DisableMenuEntryOptions()
        {
            dtpMenuDate.Enabled = false;
            cbbMenuLocation.Enabled = false;
            cbbMenuInterval.Enabled = false;
            cbSupplierMenu.Enabled = false;
            nudMenuPrice.Enabled = false;
            tbMenuDescription.Enabled = false;
            tbxMenuTitle.Enabled = false;
        }

        private void EnableMenuEntryOptions()
        {
            dtpMenuDate.Enabled = true;
            cbbMenuLocation.Enabled = true;
            cbbMenuInterval.Enabled = true;
            cbSupplierMenu.Enabled = true;
            nudMenuPrice.Enabled = true;
            tbMenuDescription.Enabled = true;
            tbxMenuTitle.Enabled = true;
        }

        /// <summary>
        /// Checks the report inputs in order and stops at the first missing one, showing its
        /// warning. A lunch shift is required only when a specific location is chosen (index above
        /// 0), so index 0 passes with no shift selected.
        /// </summary>
        private bool AllReportInputsSelected()
        {
            if (cbReportLocation.Text.Length < 1)
            {
                MessageBox.Show(chooseLocation, warning, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (lbxLunchShift.SelectedIndex < 0)
            {
                if (cbReportLocation.SelectedIndex > 0)
                {
                    MessageBox.Show(chooseTimetable, warning, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            if (cbSuppliersReport.Text.Length < 1)
            {
                MessageBox.Show(chooseSupplier, warning, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }
        #endregion

        #region SpreadSheetExport

        #region UsersTabEvents
        #region Export lunches
        /// <summary>
        /// The SelectedIndex of cbbExportUsers becomes the mode passed to GenerateExport: 0 for
        /// all, 1 for users, 2 for departments and 3 for user lists. remap turns a list position
        /// into the id that the chosen mode compares against.
        /// </summary>
        private void btnMakeExport_Click(object sender, EventArgs e)
        {
            DateTime dateFrom = dtpExportFromDate.Value.Date;
            DateTime dateTo = dtpExportToDate.Value.Date;

            List<int> userIdValues = new List<int>();
            int identifier = cbbExportUsers.SelectedIndex;

            // Index 0 takes every entry of remap; any other index takes only the rows selected in
            // lbxExportUsers.
            if (cbbExportUsers.SelectedIndex == 0)
            {

                for (int i = 0; i < remap.Length; i++)
                {
                    userIdValues.Add(remap[i]);
                }
            }
            else
            {
                foreach (int index in lbxExportUsers.SelectedIndices)
                {
                    userIdValues.Add(remap[index]);
                }
            }

            Dictionary<int, List<int>> placeIdAndIntervalIds = new Dictionary<int, List<int>>();

            if ((cbbExportLocation.SelectedIndex == 0) && isSuperHero)
            {
                placeIdAndIntervalIds = GetPlaceIntervalsIfAll();
            }
            else
            {
                Place currentPlace = lunchPlaces.FirstOrDefault(lp => lp.Name == cbbExportLocation.Text);
                if (currentPlace == null)
                {
                    log.LogMessage(Message.error, "GenerateExport: No place matches criteria", "");
                    return;
                }
                // The null case has already returned, so placeId is always currentPlace.Id.
                int placeId = (currentPlace != null ? currentPlace.Id : 0);

                placeIdAndIntervalIds.Add(placeId, new List<int>());

                // With nothing selected, every listed interval is exported. If any name is not
                // found in lunchIntervals, the whole export stops with a log entry and no file is
                // written.
                if (lbxExportLunches.SelectedItems.Count == 0)
                {
                    foreach (var item in lbxExportLunches.Items)
                    {
                        Interval ti = lunchIntervals.FirstOrDefault(li => li.Name == item.ToString());

                        if (ti == null)
                        {
                            log.LogMessage(Message.error, "GenerateExport: No interval with specified name", "");
                            return;
                        }
                        int intervalId = ti.Id;

                        placeIdAndIntervalIds[placeId].Add(intervalId);
                    }
                }
                else
                {
                    foreach (var item in lbxExportLunches.SelectedItems)
                    {
                        Interval ti = lunchIntervals.FirstOrDefault(li => li.Name == item.ToString());

                        if (ti == null)
                        {
                            log.LogMessage(Message.error, "GenerateExport: No interval with specified name", "");
                            return;
                        }
                        int intervalId = ti.Id;

                        placeIdAndIntervalIds[placeId].Add(intervalId);
                    }
                }
            }

            GenerateExport(identifier, userIdValues, placeIdAndIntervalIds, dateFrom, dateTo);
        }

        /// <summary>
        /// Gets the meals in the date range, filters them by the mode in identifier, sums a cost
        /// for each user and writes one CSV line per user. An unknown mode clears both collections,
        /// so the file is written with no lines.
        /// </summary>
        private void GenerateExport(int identifier, List<int> identifierValues, Dictionary<int, List<int>> PlacesIntervals, DateTime dateFrom, DateTime dateTo)
        {
            log.LogMessage(Message.handle, "GenerateExport: Starting export", "");

            List<LunchUserSelectedMeal> menus = new List<LunchUserSelectedMeal>();

            switch (identifier)
            {
                case 0:
                    // Mode 0 also sorts by date. Modes 2 and 3 filter by department or user list
                    // only; the place and interval filter for every mode is applied per user
                    // further down.
                    menus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                        .Where(m => PlacesIntervals.Keys.Contains(m.PlaceId)).OrderBy(lusm => lusm.Date).ToList();
                    break;
                case 1:
                    menus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                        .Where(m => identifierValues.Contains(m.UserId) && PlacesIntervals.Keys.Contains(m.PlaceId)).ToList();
                    break;
                case 2:
                    menus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                        .Join(UsersRepository.GetAllUsers(), meal => meal.UserId, users => users.Id,
                              (meal, users) => new { meal, users })
                        .Where(a => identifierValues.Contains(a.users.DepartmentId)).Select(a => a.meal).ToList();
                    break;
                case 3:
                    menus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                           .Join(UsersRepository.GetAllUsers(), meal => meal.UserId, users => users.Id,
                                 (meal, users) => new { meal, users })
                           .Where(a => UserListsRepository.GetAll().Where(ul => identifierValues.Contains(ul.UserListId)).Select(ul => ul.UserId).Contains(a.users.Id)).Select(a => a.meal).ToList();
                    break;
                default:
                    PlacesIntervals = new Dictionary<int, List<int>>();
                    menus = new List<LunchUserSelectedMeal>();
                    break;
            }

            log.LogMessage(Message.handle, "Got menus", "");

            // Keeps only meals whose UserType is User.
            menus = menus.Where(asm => asm.UserType == LunchUserSelectedMeal.LunchUserType.User).ToList(); // user lunch type

            // generate file

            StringBuilder content = new StringBuilder();
            List<int> userIds = menus.Select(asm => asm.UserId).Distinct().ToList();

            // Both pricing settings are parsed as integers with a default of "0" and cast to
            // ReportBase.LunchPricingType; a non-numeric stored value makes int.Parse throw.
            ReportBase.LunchPricingType pricingTypeForNoVoteOnMeal = (ReportBase.LunchPricingType)int.Parse(SettingsRepository.GetValue("priceOfUnorderedLunch", "0"));
            ReportBase.LunchPricingType pricingTypeForMissedMeal = (ReportBase.LunchPricingType)int.Parse(SettingsRepository.GetValue("priceOfMissedLunch", "0"));

            foreach (int uid in userIds)
            {
                User currentUser = UsersRepository.GetUserIfSet(uid);

                if (currentUser == null)
                    continue;

                // Users who pay for lunch themselves get no line in the file.
                if (currentUser.PaysForLunch)
                    continue;

                // A meal counts only if its place is a key in PlacesIntervals and its interval is
                // in that place's list.
                List<LunchUserSelectedMeal> menusForUser = menus.Where(a => a.UserId == uid && PlacesIntervals.ContainsKey(a.PlaceId) && PlacesIntervals[a.PlaceId].Contains(a.IntervalId)).ToList();

                List<int> menuIds = new List<int>();
                foreach (LunchUserSelectedMeal meal in menusForUser)
                {
                    // The actual menu takes precedence over the ordered one, and only ids above 0
                    // are collected, so each menu is loaded once below.
                    if (meal.ActualMenuId > 0)
                    {
                        menuIds.Add(meal.ActualMenuId);
                    }
                    else if (meal.OrderedMenuId > 0)
                        menuIds.Add(meal.OrderedMenuId);
                }

                menuIds = menuIds.Distinct().ToList();

                List<LunchMenu> menuItems = new List<LunchMenu>();

                foreach (int menuId in menuIds)
                {
                    LunchMenu lm = LunchMenuRepository.GetLunchMenu(menuId);
                    menuItems.Add(lm);
                }

                decimal totalCost = 0.0M;

                // MissedMeal is priced with the missed-meal setting. VoteForMeal costs the actual
                // menu's price if one exists, otherwise the unordered setting applies. Other
                // statuses add nothing. For example, two VoteForMeal rows with actual menus priced
                // 5.50 total 11.00.
                foreach (LunchUserSelectedMeal lusm in menusForUser)
                {
                    switch (lusm.Status)
                    {
                        case LunchUserSelectedMeal.LunchStatus.MissedMeal:
                            totalCost += GetLunchPrice(menuItems, lusm, pricingTypeForMissedMeal);
                            break;

                        case LunchUserSelectedMeal.LunchStatus.VoteForMeal:
                            if (lusm.ActualMenuId > 0)
                            {
                                // First finds the menu because every ActualMenuId above 0 was
                                // added to menuIds and loaded above.
                                LunchMenu menu = menuItems.First(m => m.Id == lusm.ActualMenuId);
                                totalCost += menu.Price;
                            }
                            else
                            {
                                totalCost += GetLunchPrice(menuItems, lusm, pricingTypeForNoVoteOnMeal);
                            }
                            break;
                    }
                }

                // A line reads PersonalId;LastAndFirstName;cost with no header row. "F" gives two
                // decimals in the current culture, for example "11.00" or "11,00".
                string line = currentUser.PersonalId + ";" + currentUser.LastAndFirstName + ";" + totalCost.ToString("F");
                content.AppendLine(line);
            }

            // The name uses only the year, the month and the millisecond part of the current time.
            string reportName = "LunchExport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Millisecond + ".csv";

            // Environment.SpecialFolder.Personal is the user's Documents folder; the reports go in
            // a fixed subfolder below it.
            string reportsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Fentevo", "Lunch reports");
            string reportPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Fentevo", "Lunch reports", reportName);

            // CreateDirectory does nothing if the folder exists, and it must run before the
            // StreamWriter opens a file inside it.
            Directory.CreateDirectory(reportsFolder);

            // The StreamWriter(path) constructor overwrites any existing file with the same name.
            StreamWriter reportFile = new StreamWriter(reportPath);
            // Since every content line already ends with a newline, WriteLine adds one more empty
            // line at the end of the file.
            reportFile.WriteLine(content.ToString());
            reportFile.Close();

            // Opens Explorer with the new file selected.
            Process.Start("explorer.exe", "/select, " + reportPath);

            log.LogMessage(Message.handle, "GenerateExport: Export completed", "");
        }
        #endregion
        #endregion
        #endregion
    }
}
