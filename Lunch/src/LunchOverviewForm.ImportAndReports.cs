/*
 * Loads lunch menus from a file, fills the form's selection lists, and collects the report filters
 * that the report generators receive. Excel files go through a separate import dialog.
 * Semicolon-separated text is parsed here, and each row goes straight to the menu repository. The
 * users/departments/lists handlers fill a list box and also build the shared remap array, where
 * slot i holds the id of list item i. The report buttons turn selected indices back into ids
 * through reportRemap. They read the interval entries that cbReportLocation_SelectedIndexChanged
 * put into lbxLunchShift, so those handlers must run before a report is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.FentevoLib.Translations;
using System.IO;
using System.Diagnostics;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain.Lunch;
using Fentevo.Application.Reports.Lunch;

namespace Lunch
{
    public partial class LunchOverviewForm : Form
    {
        /// <summary>
        /// Reloads every schedule from the repository into the schedules field and rebuilds the
        /// settings grid with one row per schedule: place name, interval name and time text.
        /// </summary>
        private void UpdateSchedules()
        {
            schedules = LunchSchedulesRepository.GetAllSchedules();
            dgvSettingsSchedules.Rows.Clear();
            DateTime today = System.DateTime.Today;
            foreach (LunchSchedule ls in schedules)
            {
                // Each schedule's PlaceId and IntervalId must be in lunchPlaces and
                // lunchIntervals. If one is not, FirstOrDefault returns null and reading Name
                // throws a NullReferenceException.
                string place = lunchPlaces.FirstOrDefault(lp => lp.Id == ls.PlaceId).Name;
                string interval = lunchIntervals.FirstOrDefault(li => li.Id == ls.IntervalId).Name;
                string time = ls.toTimeString();
                dgvSettingsSchedules.Rows.Add(place, interval, time);
            }
        }

        /// <summary>
        /// Sends the chosen file to one of two import paths by its ending. Excel files go to
        /// LunchImportForm, and text files go to ReadTXTFile.
        /// </summary>
        private void btnImportMenus_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm|All files|*.*";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string filePath = ofd.FileName;
                // EndsWith here is case-sensitive, so only lower-case endings reach a branch. A
                // file ending in "xlsm" matches neither branch, so choosing it does nothing.
                if (filePath.EndsWith("xls") || filePath.EndsWith("xlsx"))
                {
                    LunchImportForm form = new LunchImportForm(ofd.FileName, language);
                    form.LoadData(lunchIntervals, distributers, lunchPlaces);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // These steps run only when the import dialog returns OK. The menus are
                        // reloaded, and the add/save, ignore and remove buttons and the entry
                        // options are set back to disabled.
                        UpdateMenus();
                        btnAddSaveLunch.Enabled = false;
                        btnIgnoreChanges.Enabled = false;
                        btnRemoveLunch.Enabled = false;
                        DisableMenuEntryOptions();
                        // The message ends with the import form's added and total counts, for
                        // example "(8 / 10)" when 8 of 10 lunches were added.
                        MessageBox.Show(TranslationManager.Translate("lunch_successfully_imported_lunches", "Lunches successfully imported", language) + "(" + form.addedLunches + " / " + form.allLunches + ")", notification, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else if (filePath.EndsWith("txt"))
                {
                    ReadTXTFile(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Imports one menu per line. The fields are separated by ';' in this order: date, start
        /// time, end time, description, price, and for a super hero a supplier id. A line is stored
        /// only if its times match an interval that one of the supplier's places offers.
        /// </summary>
        private void ReadTXTFile(string filename)
        {
            // Encoding.Default is the platform's default encoding, so the text file must be saved
            // in that encoding for the descriptions to read correctly.
            StreamReader sr = new StreamReader(filename, System.Text.Encoding.Default);
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                // A line with fewer than five fields is skipped without notice. Fields after the
                // sixth match no case and are ignored.
                string[] tokens = line.Split(';');
                if (tokens.Length >= 5)
                {
                    int count = 0;
                    LunchMenu lunchMenu = new LunchMenu();
                    // A user who is not a super hero always imports under their own supplierid,
                    // and any sixth field is ignored. A super hero line with only five fields sets
                    // no supplier here.
                    if (!isSuperHero)
                    {
                        lunchMenu.SupplierId = supplierid;
                    }
                    // fromDate keeps the date from the first field so that the two time fields are
                    // built on the same day. This relies on the date coming first.
                    DateTime fromDate = new DateTime();
                    // Parsing uses the current culture. A malformed date, time or price throws out
                    // of this method and ends the import, but lines already added stay stored.
                    foreach (string s in tokens)
                    {
                        switch (count)
                        {
                            case 0: // Date
                                DateTime d = DateTime.Parse(s);
                                lunchMenu.Date = d;
                                fromDate = d;
                                count++;
                                break;
                            case 1: // TimeFrom
                                string[] tFrom = s.Split(':');
                                // A token "11:30" splits into "11" and "30", which gives 11:30:00
                                // on the line's date. A token with no ':' has no second part, and
                                // indexing it throws.
                                DateTime dFrom = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, int.Parse(tFrom[0]), int.Parse(tFrom[1]), 0);
                                lunchMenu.TimeFrom = dFrom;
                                count++;
                                break;
                            case 2: // TimeTo
                                string[] tTo = s.Split(':');
                                DateTime dTo = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, int.Parse(tTo[0]), int.Parse(tTo[1]), 0);
                                lunchMenu.TimeTo = dTo;
                                count++;
                                break;
                            case 3: // LunchDesc
                                lunchMenu.LunchDesc = s;
                                count++;
                                break;
                            case 4: // Price
                                decimal price = decimal.Parse(s);
                                lunchMenu.Price = price;
                                count++;
                                break;
                            // This field is read only for a super hero, where it sets the menu's
                            // supplier. Otherwise the counter just moves past it.
                            case 5: // Supplierid if super hero
                                if (isSuperHero)
                                {
                                    int supplierId = int.Parse(s);
                                    lunchMenu.SupplierId = supplierId;
                                }
                                count++;
                                break;
                        }
                    }
                    // The line's from/to times name the interval (its StartMin/StopMin); the menu is
                    // stored for the first place of the menu's supplier whose timetable has that
                    // interval, else not at all.
                    Interval txtInterval = lunchIntervals.FirstOrDefault(i => i.StartMin == lunchMenu.TimeFrom.Hour * 60 + lunchMenu.TimeFrom.Minute && i.StopMin == lunchMenu.TimeTo.Hour * 60 + lunchMenu.TimeTo.Minute);
                    // LocationData links a place to a timetable, and lunchLocationIntervals lists
                    // each timetable's intervals. For example, 11:30–13:00 gives 690 and 780
                    // minutes, which must equal an interval's StartMin and StopMin. Both lookups
                    // take the first match, so when several places fit, the one listed first in
                    // lunchPlaces is used.
                    Place txtPlace = txtInterval == null ? null : lunchPlaces.FirstOrDefault(p => p.SupplierId == lunchMenu.SupplierId && LocationData.Any(ld => ld.PlaceId == p.Id && lunchLocationIntervals.Any(lli => lli.TimetableId == ld.TimetableId && lli.IntervalId == txtInterval.Id)));
                    if (txtPlace != null)
                    {
                        // Place and interval ids come from the matching done above, not from the
                        // file. Title is always stored empty.
                        lunchMenu.PlaceId = txtPlace.Id;
                        lunchMenu.IntervalId = txtInterval.Id;
                        lunchMenu.Title = "";
                        LunchMenuRepository.AddLunchMenu(lunchMenu);
                    }
                }
            }
            sr.Close();
            // The menu view is refreshed once, after every line has been processed.
            UpdateMenus();
        }

        /// <summary>
        /// Fills cbLunchChange with the intervals of the place named in cbLocationChanges, in the
        /// order of its timetable. It also rebuilds placeIntervals in the same order, so index i of
        /// the combo box matches placeIntervals[i].
        /// </summary>
        private void cbLocationChanges_SelectedIndexChanged(object sender, EventArgs e)
        {
            Place place = lunchPlaces.FirstOrDefault(p => p.Name == cbLocationChanges.Text);
            if (LocationData != null && place != null)
            {
                // If the place has no LocationData entry, the method returns before clearing
                // anything, so the previous intervals stay in both the combo box and
                // placeIntervals.
                if (LocationData.FirstOrDefault(ld => ld.PlaceId == place.Id) == null)
                    return;
                int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == place.Id).TimetableId;
                List<TimetableInterval> td = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();
                placeIntervals = new List<Interval>();
                foreach (TimetableInterval ti in td)
                {
                    // Each interval is fetched from the repository one at a time. This is one call
                    // per timetable entry.
                    placeIntervals.Add(TimetablesRepository.GetInterval(ti.IntervalId));
                }
                cbLunchChange.Items.Clear();
                foreach (Interval i in placeIntervals)
                {
                    cbLunchChange.Items.Add(i.Name);
                }
                if (cbLunchChange.Items.Count > 0)
                {
                    // Selecting the first interval raises cbLunchChange's SelectedIndexChanged
                    // event.
                    cbLunchChange.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Fills lbxUsersSelect by the chosen kind: 0 is users, 1 is departments and 2 is user
        /// lists. Each case rebuilds remap so that remap[i] is the id behind list item i. The
        /// subdepartment option is shown only for departments.
        /// </summary>
        private void cbUserChange_SelectedIndexChanged(object sender, EventArgs e)
        {
            lbxUsersSelect.Items.Clear();
            int count = 0;
            switch (cbUserChange.SelectedIndex)
            {
                case 0:
                    if (lunchUsers != null)
                    {
                        chbUsersUseSubdepartments.Enabled = false;
                        chbUsersUseSubdepartments.Visible = false;
                        // The array is sized to the user count, so with 3 users remap holds 3 ids
                        // in the same order as the list items.
                        remap = new int[lunchUsers.Count];
                        foreach (User u in lunchUsers)
                        {
                            lbxUsersSelect.Items.Add(u.LastAndFirstName);
                            remap[count++] = u.Id;
                        }
                    }
                    break;
                case 1:
                    chbUsersUseSubdepartments.Enabled = true;
                    chbUsersUseSubdepartments.Visible = true;
                    if (departments != null)
                    {
                        LoadDepartmentsToList(ref lbxUsersSelect);
                    }
                    break;
                case 2:
                    chbUsersUseSubdepartments.Enabled = false;
                    chbUsersUseSubdepartments.Visible = false;
                    if (userList != null)
                    {
                        remap = new int[userList.Count];
                        foreach (UserList ul in userList)
                        {
                            lbxUsersSelect.Items.Add(ul.Name);
                            remap[count++] = ul.Id;
                        }
                    }
                    break;
            }
            // The filter text is cleared so that a new list does not start with the last tab's
            // filter text.
            tbxChangesFilterUsers.Text = "";
        }

        /// <summary>
        /// Does the same for the report tab's list box, and also shows or hides the list, its
        /// filter and the subdepartment option. Case 0 (all users) leaves the list empty and
        /// hidden, so no user ids are collected later.
        /// </summary>
        private void cbReportUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            lbxReportUsers.Items.Clear();
            int count = 0;
            switch (cbReportUsers.SelectedIndex)
            {
                case 0: // All users
                    lbxReportUsers.Enabled = false;
                    lbxReportUsers.Visible = false;
                    lblReportUsersFilter.Enabled = false;
                    lblReportUsersFilter.Visible = false;
                    tbxReportUsersFilter.Enabled = false;
                    tbxReportUsersFilter.Visible = false;
                    chbReportsUseSubdepartments.Enabled = false;
                    chbReportsUseSubdepartments.Visible = false;
                    break;
                case 1: // Individual users
                    lbxReportUsers.Enabled = true;
                    lbxReportUsers.Visible = true;
                    lblReportUsersFilter.Enabled = true;
                    lblReportUsersFilter.Visible = true;
                    tbxReportUsersFilter.Enabled = true;
                    tbxReportUsersFilter.Visible = true;
                    chbReportsUseSubdepartments.Enabled = false;
                    chbReportsUseSubdepartments.Visible = false;
                    if (lunchUsers != null)
                    {
                        remap = new int[lunchUsers.Count];
                        foreach (User u in lunchUsers)
                        {
                            lbxReportUsers.Items.Add(u.LastAndFirstName);
                            remap[count++] = u.Id;
                        }
                    }
                    break;
                case 2: // Departments
                    lbxReportUsers.Enabled = true;
                    lbxReportUsers.Visible = true;
                    lblReportUsersFilter.Enabled = true;
                    lblReportUsersFilter.Visible = true;
                    tbxReportUsersFilter.Enabled = true;
                    tbxReportUsersFilter.Visible = true;
                    chbReportsUseSubdepartments.Enabled = true;
                    chbReportsUseSubdepartments.Visible = true;
                    if (departments != null)
                    {
                        LoadDepartmentsToList(ref lbxReportUsers);
                    }
                    break;
                case 3: // User lists
                    lbxReportUsers.Enabled = true;
                    lbxReportUsers.Visible = true;
                    lblReportUsersFilter.Enabled = true;
                    lblReportUsersFilter.Visible = true;
                    tbxReportUsersFilter.Enabled = true;
                    tbxReportUsersFilter.Visible = true;
                    chbReportsUseSubdepartments.Enabled = false;
                    chbReportsUseSubdepartments.Visible = false;
                    if (userList != null)
                    {
                        remap = new int[userList.Count];
                        foreach (UserList ul in userList)
                        {
                            lbxReportUsers.Items.Add(ul.Name);
                            remap[count++] = ul.Id;
                        }
                    }
                    break;
            }

            // reportRemap keeps a reference to the array built above.
            // cbUserChange_SelectedIndexChanged makes a new remap array, and that does not change
            // what the report buttons read. The filtered department loaders write into remap in
            // place, however, and so into this same array when it is shared.
            reportRemap = remap;
        }

        /// <summary>
        /// Adds the department tree to lb depth-first, with each parent before its children, and
        /// records each id in remap at the same index as its item. Top-level names have no prefix,
        /// a child gets "- " and a grandchild "-- ". For example, Sales becomes "Sales" and its
        /// child North becomes "- North".
        /// </summary>
        public void LoadDepartmentsToList(ref ListBox lb)
        {
            int count = 0;
            string sign = "";
            // numberOfDepartments must be at least the number of departments at every level, or
            // filling remap runs past its end.
            remap = new int[numberOfDepartments];
            foreach (Department d in departments)
            {
                lb.Items.Add(sign + d.Name);
                remap[count++] = d.Id;
                if (d.Departments != null && d.Departments.Count > 0)
                {
                    // count is passed by reference, so children continue the numbering of their
                    // parents and remap stays lined up with the list items.
                    RecursiveAddDepartments(d.Departments, sign + "-", ref count, ref lb);
                }
            }
        }

        private void RecursiveAddDepartments(List<Department> departments, string sign, ref int index, ref ListBox lb)
        {
            foreach (Department d in departments)
            {
                lb.Items.Add(sign + " " + d.Name);
                remap[index++] = d.Id;
                if (d.Departments != null && d.Departments.Count > 0)
                {
                    RecursiveAddDepartments(d.Departments, sign + "-", ref index, ref lb);
                }
            }
        }

        /// <summary>
        /// Like LoadDepartmentsToList, but adds only departments whose name contains the filter
        /// text, ignoring case. An empty filter matches every department, and a null filter throws.
        /// </summary>
        public void LoadFilteredDepartmentsToList(ref ListBox lb, string filter)
        {
            int count = 0;
            string sign = "";
            foreach (Department d in departments)
            {
                // Children are searched even when their parent does not match. A matching child
                // can therefore appear without its parent but keeps its dash prefix.
                if (d.Name.ToLower().Contains(filter.ToLower()))
                {
                    lb.Items.Add(sign + d.Name);
                    // remap is not reallocated here, so it must already be large enough from an
                    // earlier LoadDepartmentsToList. Slots after the last match keep their old
                    // ids, but no list item points to them.
                    remap[count++] = d.Id;
                }
                if (d.Departments != null && d.Departments.Count > 0)
                {
                    RecursiveAddFilteredDepartments(d.Departments, sign + "-", ref count, ref lb, filter);
                }
            }
        }

        private void RecursiveAddFilteredDepartments(List<Department> departments, string sign, ref int index, ref ListBox lb, string filter)
        {
            foreach (Department d in departments)
            {
                if (d.Name.ToLower().Contains(filter.ToLower()))
                {
                    lb.Items.Add(sign + " " + d.Name);
                    remap[index++] = d.Id;
                }
                if (d.Departments != null && d.Departments.Count > 0)
                {
                    RecursiveAddFilteredDepartments(d.Departments, sign + "-", ref index, ref lb, filter);
                }
            }
        }

        /// <summary>
        /// Fills lbxLunchShift with the intervals that the report can filter on. For "all" (index 0
        /// for a super hero), each entry is "Place - Interval" across every place with a timetable.
        /// For a single place, each entry is just the interval name. The report buttons read these
        /// texts back in those two formats.
        /// </summary>
        private void cbReportLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            lbxLunchShift.Items.Clear();
            if (cbReportLocation.SelectedIndex == 0 && isSuperHero)
            {
                foreach (Place p in lunchPlaces)
                {
                    if (LocationData != null && LocationData.Count > 0)
                    {
                        if (LocationData.FirstOrDefault(ld => ld.PlaceId == p.Id) == null)
                            continue;
                        int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == p.Id).TimetableId;
                        List<TimetableInterval> td = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();
                        // In the "all" branch, placeIntervals is only created when it is null, so
                        // intervals are added to any list already there.
                        if (placeIntervals == null)
                        {
                            placeIntervals = new List<Interval>();
                        }
                        foreach (TimetableInterval ti in td)
                        {
                            Interval ih = TimetablesRepository.GetInterval(ti.IntervalId);
                            lbxLunchShift.Items.Add(p.Name + " - " + ih.Name);
                            placeIntervals.Add(ih);
                        }
                    }
                }
                if (placeIntervals != null)
                {
                    // Distinct removes repeats by Interval's own equality. This applies when
                    // several places share an interval.
                    placeIntervals = placeIntervals.Distinct().ToList();
                }
            }
            else
            {
                // A place with no LocationData entry causes a return after lbxLunchShift has been
                // cleared, so the shift list stays empty.
                Place place = lunchPlaces.FirstOrDefault(p => p.Name == cbReportLocation.Text);
                if (place != null && LocationData != null)
                {
                    if (LocationData.FirstOrDefault(ld => ld.PlaceId == place.Id) == null)
                        return;
                    int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == place.Id).TimetableId;
                    List<TimetableInterval> td = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();
                    placeIntervals = new List<Interval>();
                    foreach (TimetableInterval ti in td)
                    {
                        placeIntervals.Add(TimetablesRepository.GetInterval(ti.IntervalId));
                    }
                    foreach (Interval i in placeIntervals)
                    {
                        lbxLunchShift.Items.Add(i.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the report filters from the controls and asks LunchOrdersReport to create the
        /// file, then opens it. Nothing happens when AllReportInputsSelected returns false.
        /// </summary>
        private void btnOrdersReport_Click(object sender, EventArgs e)
        {
            if (!AllReportInputsSelected())
                return;
            List<int> users = new List<int>();
            int usersSelectionIndex = cbReportUsers.SelectedIndex;
            // reportRemap is kept for lbxReportUsers whenever that list is filled.
            foreach (int ind in lbxReportUsers.SelectedIndices)
            {
                // Selected indices are mapped to ids through reportRemap. They can be user,
                // department or user list ids, depending on the kind passed as
                // usersSelectionIndex.
                users.Add(reportRemap[ind]);
            }
            int sid = -1;
            // A super hero who leaves index 0 selected reports on their own supplierid. Otherwise
            // the supplier id is the Key of the distributers entry whose Value matches the
            // displayed text.
            if (cbSuppliersReport.SelectedIndex == 0 && isSuperHero)
            {
                sid = supplierid;
            }
            else
            {
                int did = distributers.FirstOrDefault(x => x.Value == cbSuppliersReport.Text).Key;
                sid = did;
            }
            Dictionary<int, List<int>> plInt = new Dictionary<int, List<int>>();
            // Selected ALL in location filter
            if (cbReportLocation.SelectedIndex == 0 && isSuperHero)
            {
                plInt = GetPlaceIntervalsIfAll();
            }
            else
            {
                int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbReportLocation.Text).Id;
                plInt.Add(placeId, new List<int>());
                // If no shift is selected, all listed shifts of the place are used. Otherwise only
                // the selected ones are used. This gives one dictionary entry: place id to a list
                // of interval ids.
                if (lbxLunchShift.SelectedItems.Count == 0)
                {
                    foreach (object o in lbxLunchShift.Items)
                    {
                        // Shift entries are matched back to ids by name, taking the first interval
                        // with that name. An unknown name makes FirstOrDefault return null, and
                        // reading Id then throws.
                        int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == o.ToString()).Id;
                        plInt[placeId].Add(intervalId);
                    }
                }
                else
                {
                    foreach (object o in lbxLunchShift.SelectedItems)
                    {
                        int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == o.ToString()).Id;
                        plInt[placeId].Add(intervalId);
                    }
                }
            }
            // The combo box index is cast straight to the enum, so the order of the format items
            // must follow the order of the enum values.
            Fentevo.FentevoLib.Definitions.FileFormat fileFormat = (Fentevo.FentevoLib.Definitions.FileFormat)cbReportFormat.SelectedIndex;

            // The user type filter is also cast from its index, so its items must follow the enum
            // order too.
            Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchUserReportUsers reportUser = (Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchUserReportUsers)cbReportUserTypeFilter.SelectedIndex;
            try
            {
                LunchOrdersReport report = new LunchOrdersReport();
                string path = report.GenerateReport(dtpDateFromReport.Value, dtpDateToReport.Value, plInt, usersSelectionIndex, users, chbReportsUseSubdepartments.Checked, sid, chbDetailedView.Checked, chbShowLunchSummary.Checked, fileFormat, false, reportUser);
                // The report generator returns a file name. The file is expected in
                // Documents\Fentevo\Lunch reports, and the shell (explorer.exe) opens it with the
                // program associated with its extension.
                path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fentevo", "Lunch reports", path);
                Process.Start("explorer.exe", path);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error while generating report !\n" + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Collects the same filters as btnOrdersReport_Click and passes them to LunchUserReport.
        /// It also passes the lunch status chosen by index, and it has no summary option.
        /// </summary>
        private void btnUserLunchReport_Click(object sender, EventArgs e)
        {
            if (!AllReportInputsSelected())
                return;
            List<int> users = new List<int>();
            int usersSelectionIndex = cbReportUsers.SelectedIndex;
            foreach (int ind in lbxReportUsers.SelectedIndices)
            {
                users.Add(reportRemap[ind]);
            }
            int sid = -1;
            if (cbSuppliersReport.SelectedIndex == 0 && isSuperHero)
            {
                sid = supplierid;
            }
            else
            {
                int did = distributers.FirstOrDefault(x => x.Value == cbSuppliersReport.Text).Key;
                sid = did;
            }
            Dictionary<int, List<int>> plInt = new Dictionary<int, List<int>>();
            // Selected ALL in location filter
            if (cbReportLocation.SelectedIndex == 0 && isSuperHero)
            {
                plInt = GetPlaceIntervalsIfAll();
            }
            else
            {
                int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbReportLocation.Text).Id;
                plInt.Add(placeId, new List<int>());
                if (lbxLunchShift.SelectedItems.Count == 0)
                {
                    foreach (object o in lbxLunchShift.Items)
                    {
                        int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == o.ToString()).Id;
                        plInt[placeId].Add(intervalId);
                    }
                }
                else
                {
                    foreach (object o in lbxLunchShift.SelectedItems)
                    {
                        int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == o.ToString()).Id;
                        plInt[placeId].Add(intervalId);
                    }
                }
            }
            Fentevo.FentevoLib.Definitions.FileFormat fileFormat = (Fentevo.FentevoLib.Definitions.FileFormat)cbReportFormat.SelectedIndex;
            Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchUserReportUsers reportUser = (Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchUserReportUsers)cbReportUserTypeFilter.SelectedIndex;
            try
            {
                LunchUserReport report = new LunchUserReport();
                string path = report.GenerateReport(dtpDateFromReport.Value, dtpDateToReport.Value, plInt, usersSelectionIndex, users, chbReportsUseSubdepartments.Checked, sid, chbDetailedView.Checked, fileFormat, (Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchReportStatus)cbbReportLunchStatus.SelectedIndex, false, reportUser);
                // The returned name is resolved under the same reports folder in the user's
                // Personal folder and opened with explorer.exe.
                path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fentevo", "Lunch reports", path);
                Process.Start("explorer.exe", path);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error while generating report !\n" + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds the place-to-interval dictionary for the "all places" choice by parsing the
        /// "Place - Interval" texts in lbxLunchShift. If shifts are selected, only those are used.
        /// Otherwise every listed entry is used.
        /// </summary>
        private Dictionary<int, List<int>> GetPlaceIntervalsIfAll()
        {
            Dictionary<int, List<int>> plInt = new Dictionary<int, List<int>>();
            // When nothing is selected, the SelectedItems loop below runs zero times. The two
            // loops therefore never add the same entry twice.
            if (lbxLunchShift.SelectedItems.Count == 0)
            {
                foreach (object o in lbxLunchShift.Items)
                {
                    string text = o.ToString();
                    // Splitting "Canteen - Lunch" on '-' gives "Canteen " and " Lunch", which are
                    // trimmed before the name lookups. A place or interval name with its own
                    // hyphen gives more than two parts, and the entry is skipped.
                    string[] placeInterval = text.Split('-');
                    if (placeInterval.Length == 2)
                    {
                        int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == placeInterval[0].Trim()).Id;
                        int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == placeInterval[1].Trim()).Id;
                        // The first interval for a place creates its list, and later intervals are
                        // appended, so each place id occurs once as a key.
                        if (plInt.Keys.Contains(placeId))
                        {
                            plInt[placeId].Add(intervalId);
                        }
                        else
                        {
                            List<int> lst = new List<int>();
                            lst.Add(intervalId);
                            plInt.Add(placeId, lst);
                        }
                    }
                }
            }
            // Only selected "Place - Interval" entries are added here, parsed the same way as
            // above.
            foreach (object o in lbxLunchShift.SelectedItems)
            {
                string text = o.ToString();
                string[] placeInterval = text.Split('-');
                if (placeInterval.Length == 2)
                {
                    int placeId = lunchPlaces.FirstOrDefault(lp => lp.Name == placeInterval[0].Trim()).Id;
                    int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == placeInterval[1].Trim()).Id;
                    if (plInt.Keys.Contains(placeId))
                    {
                        plInt[placeId].Add(intervalId);
                    }
                    else
                    {
                        List<int> lst = new List<int>();
                        lst.Add(intervalId);
                        plInt.Add(placeId, lst);
                    }
                }
            }
            return plInt;
        }
    }
}
