/*
 * Handles the menu grid on the entry tab, the translation of every visible label, and bulk order
 * changes on the Changes tab of the lunch overview form. Grid rows are mapped back to LunchMenu
 * objects by matching their displayed column values (supplier, date, place, interval, title,
 * description) against the shared lunchMenus, lunchPlaces, lunchIntervals and distributers
 * collections, not by a stored row key. Button handlers switch the Save, Ignore and Remove buttons
 * and the entry controls between a read-only view after a row click and an editable state after a
 * copy. TranslateKeywords fills the caption fields that the later message boxes use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.FentevoLib.Translations;
using Place = Fentevo.Domain.Place;

namespace Lunch
{
    public partial class LunchOverviewForm : Form
    {
        
        /// <summary>
        /// Copies the supplier, location, interval and price of the current grid row into the entry
        /// controls so a new menu can be built from it. Date, title and description are not copied,
        /// so those controls keep whatever they already hold.
        /// </summary>
        private void btnCopyLunch_Click(object sender, EventArgs e)
        {
            // CurrentCell is null when the grid has no cells, and the check also rejects a
            // negative row index, so the handler does nothing in those cases.
            if (dgvMenus.CurrentCell != null && dgvMenus.CurrentCell.RowIndex >= 0)
            {
                int rowIndex = dgvMenus.CurrentCell.RowIndex;
                // Grid columns are read by position: 0 date, 1 supplier, 2 place, 3 interval, 4
                // title, 5 description, 6 price. Reordering the grid columns breaks every handler
                // in this file that reads cells.
                string selectedDistributer = dgvMenus.Rows[rowIndex].Cells[1].Value.ToString();
                string selectedPlace = dgvMenus.Rows[rowIndex].Cells[2].Value.ToString();
                string selectedInterval = dgvMenus.Rows[rowIndex].Cells[3].Value.ToString();
                string price = dgvMenus.Rows[rowIndex].Cells[6].Value.ToString();
                int priceSeparatorIndex = price.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                // The price cell shows the current culture's decimal separator; the text is cut
                // two characters after it before parsing. Example: "12,50 €" gives "12,50", parsed
                // as 12.50 under a comma culture. With no separator, IndexOf returns -1, so only the
                // first two characters are kept.
                decimal newPrice = decimal.Parse(price.Substring(0, priceSeparatorIndex + 3));

                // The copied values select the matching list items in each combo box.
                cbSupplierMenu.SelectedItem = selectedDistributer;
                cbbMenuLocation.Text = selectedPlace;
                cbbMenuInterval.Text = selectedInterval;
                // A NumericUpDown throws ArgumentOutOfRangeException when the value is outside its
                // Minimum and Maximum, and nothing here catches it, so the parsed price must fit
                // the control's range.
                nudMenuPrice.Value = newPrice;
                // Save and Ignore become available while Remove is turned off, because the entry
                // now describes an unsaved menu rather than the selected row.
                btnAddSaveLunch.Enabled = true;

                btnIgnoreChanges.Enabled = true;
                btnRemoveLunch.Enabled = false;
                btnIgnoreChanges.Enabled = true;

                // The operation is set to Add before the entry controls are unlocked, so the
                // copied values stand as a new entry.
                MenuOperation = Operation.Add;
                EnableMenuEntryOptions();
            }
        }

        /// <summary>
        /// Unlike the copy handler, this one needs a selected row in SelectedRows, not just a
        /// current cell. With no selection it returns before reading any cell.
        /// </summary>
        private void btnRemoveLunch_Click(object sender, EventArgs e)
        {
            int rowIndex = 0;
            if (dgvMenus.SelectedRows.Count > 0)
            {
                rowIndex = dgvMenus.SelectedRows[0].Index;
            }
            else
            {
                return;
            }

            // distributers is searched by its displayed name. If no name matches, FirstOrDefault
            // returns a default pair and supplierId is 0.
            int supplierId = distributers.FirstOrDefault(x => x.Value == dgvMenus.Rows[rowIndex].Cells[1].Value.ToString()).Key;
            string date = dgvMenus.Rows[rowIndex].Cells[0].Value.ToString();
            // The date text is parsed with the current culture's date format, and only its day
            // part is used in the match below.
            DateTime lunchDate = DateTime.Parse(date);
            // FirstOrDefault returns null when no place or interval has the displayed name, and
            // reading Id on it then throws. This handler has no catch block.
            int locationId = lunchPlaces.FirstOrDefault(lp => lp.Name == dgvMenus.Rows[rowIndex].Cells[2].Value.ToString()).Id;
            int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == dgvMenus.Rows[rowIndex].Cells[3].Value.ToString()).Id;
            string Title = dgvMenus.Rows[rowIndex].Cells[4].Value.ToString();
            string Menu = dgvMenus.Rows[rowIndex].Cells[5].Value.ToString();

            // All six displayed values must match. If several menus share them, only the first one
            // found in lunchMenus is removed.
            LunchMenu menuToRemove = lunchMenus.FirstOrDefault(lm => lm.SupplierId == supplierId
                            && lm.LunchDesc.Equals(Menu)
                            && lm.Title.Equals(Title)
                            && lm.PlaceId == locationId
                            && lm.IntervalId == intervalId
                            && lm.Date.Date == lunchDate.Date);

            // When no menu matches, nothing is removed, but the buttons, entry controls and
            // selection below are still reset.
            if (menuToRemove != null)
            {
                LunchMenuRepository.RemoveMenu(menuToRemove);
            }

            // All three action buttons and the entry controls are turned off, and the selection is
            // cleared, so no stale row stays targeted after the removal.
            btnRemoveLunch.Enabled = false;
            btnIgnoreChanges.Enabled = false;
            btnAddSaveLunch.Enabled = false;
            DisableMenuEntryOptions();
            dgvMenus.ClearSelection();
            UpdateMenus();
        }

        /// <summary>
        /// Restores the entry controls to an empty state: date today, price 0.00 and empty title
        /// and description. The supplier, location and interval combo boxes keep their current
        /// values.
        /// </summary>
        private void btnIgnoreChanges_Click(object sender, EventArgs e)
        {
            dtpMenuDate.Value = DateTime.Today;
            nudMenuPrice.Value = 0.00M;
            tbMenuDescription.Text = "";
            tbxMenuTitle.Text = "";
            btnAddSaveLunch.Enabled = false;
            btnIgnoreChanges.Enabled = false;
            btnRemoveLunch.Enabled = false;
            DisableMenuEntryOptions();
            dgvMenus.ClearSelection();
        }

        /// <summary>
        /// Loads the clicked row into the entry controls in read-only form and records its menu id.
        /// Any exception raised while reading cells, parsing or matching is caught and shown in one
        /// message box.
        /// </summary>
        private void dgvMenus_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The row comes from CurrentCell, not from e.RowIndex. On a header click the
                // handler therefore reads whichever row is current.
                int rowIndex = dgvMenus.CurrentCell.RowIndex;
                int supplierId = distributers.FirstOrDefault(x => x.Value == dgvMenus.Rows[rowIndex].Cells[1].Value.ToString()).Key;

                // The supplier name is turned into an id and back into a name through the
                // dictionary indexer. An id of 0 with no matching key throws, and the catch block
                // handles it.
                string selectedSupplier = distributers[supplierId];
                cbSupplierMenu.SelectedItem = selectedSupplier;
                string date = dgvMenus.Rows[rowIndex].Cells[0].Value.ToString();
                DateTime lunchDate = DateTime.Parse(date);
                // DateTimePicker.Value throws when the date lies outside MinDate and MaxDate,
                // which the catch below also handles.
                dtpMenuDate.Value = lunchDate;
                int locationId = lunchPlaces.FirstOrDefault(lp => lp.Name == dgvMenus.Rows[rowIndex].Cells[2].Value.ToString()).Id;
                cbbMenuLocation.Text = dgvMenus.Rows[rowIndex].Cells[2].Value.ToString();
                int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == dgvMenus.Rows[rowIndex].Cells[3].Value.ToString()).Id;
                cbbMenuInterval.Text = dgvMenus.Rows[rowIndex].Cells[3].Value.ToString();
                string Title = dgvMenus.Rows[rowIndex].Cells[4].Value.ToString();
                tbxMenuTitle.Text = Title;
                string Menu = dgvMenus.Rows[rowIndex].Cells[5].Value.ToString();
                tbMenuDescription.Text = Menu;

                string price = dgvMenus.Rows[rowIndex].Cells[6].Value.ToString();
                int priceSeparatorIndex = price.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                // The price text is trimmed the same way as in the copy handler: two characters
                // after the decimal separator, so "8,90 EUR" becomes "8,90".
                decimal selectedPrice = decimal.Parse(price.Substring(0, priceSeparatorIndex + 3));
                nudMenuPrice.Value = selectedPrice;

                LunchMenu selectedMenu = lunchMenus.FirstOrDefault(lm => lm.SupplierId == supplierId
                            && lm.LunchDesc.Equals(Menu)
                            && lm.Title.Equals(Title)
                            && lm.PlaceId == locationId
                            && lm.IntervalId == intervalId
                            && lm.Date.Date == lunchDate.Date);

                // When no menu matches all six values, selectedMenu is null and reading Id throws.
                // selectedMenuId is then left unchanged and the error message is shown.
                selectedMenuId = selectedMenu.Id;
                // After a click the entry is read-only: only Remove is active until another
                // handler enables editing.
                btnAddSaveLunch.Enabled = false;
                btnIgnoreChanges.Enabled = false;
                btnRemoveLunch.Enabled = true;
                DisableMenuEntryOptions();
            }
            catch (Exception ex)
            {
                // The translated message gets the exception text appended on a new line, and
                // error, the caption filled by TranslateKeywords, is used as the title.
                MessageBox.Show(TranslationManager.Translate("lunch_could_not_load_existing_menu", "Error while loading existing menu", language) + "\n" + ex.Message, error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
        }

        /// <summary>
        /// Sets every label, header, tab title and combo item on the form from TranslationManager
        /// for the current language, with the given English fallback. Running it again is harmless,
        /// because each text is reassigned from the translation before any prefix is added.
        /// </summary>
        private void TranslateKeywords()
        {
            Text = TranslationManager.Translate("lunch_lunches", "Lunches", language);
            tbcMainForm.TabPages[0].Text = TranslationManager.Translate("lunch_menu_entry", "Menu entry", language);
            tbcMainForm.TabPages[1].Text = TranslationManager.Translate("lunch_changes", "Changes", language);
            tbcMainForm.TabPages[2].Text = TranslationManager.Translate("mm_reports", "Reports", language);
            // Tab positions depend on isSuperHero. With it set, Settings is at index 3 and Export
            // at 4. Without it, the Export title is written to index 3, so that layout expects no
            // Settings tab before Export.
            if (isSuperHero)
            {
                tbcMainForm.TabPages[3].Text = TranslationManager.Translate("mm_settings", "Settings", language);
                tbcMainForm.TabPages[4].Text = TranslationManager.Translate("mm_export", "Export", language);
            }
            else
            {
                tbcMainForm.TabPages[3].Text = TranslationManager.Translate("mm_export", "Export", language); 
            }

            //tabPage "Menu entry/Vnos menija"
            dgvMenus.Columns[0].HeaderText = TranslationManager.Translate("mm_date", "Date", language);
            // Column 4 holds the menu title but is headed "Menu text", and column 5 holds the
            // description but is headed "Meal", matching lblMenuTitle and the cell positions read
            // by the handlers.
            dgvMenus.Columns[1].HeaderText = TranslationManager.Translate("lunch_supplier", "Supplier", language);
            dgvMenus.Columns[2].HeaderText = TranslationManager.Translate("mm_place", "Location", language);
            dgvMenus.Columns[3].HeaderText = TranslationManager.Translate("csm_interval", "Interval", language);
            dgvMenus.Columns[4].HeaderText = TranslationManager.Translate("lunch_menu_text", "Menu text", language);
            dgvMenus.Columns[5].HeaderText = TranslationManager.Translate("lunch_meal", "Meal", language);
            dgvMenus.Columns[6].HeaderText = TranslationManager.Translate("csg_products_price", "Price", language);

            chbShowAllMenus.Text = TranslationManager.Translate("lunch_show_all_menus", "Show all menus", language);
            lblMenuDate.Text = TranslationManager.Translate("mm_date", "Date", language);
            lblMenuSupplier.Text = TranslationManager.Translate("lunch_supplier", "Supplier", language);
            lblMenuLocation.Text = TranslationManager.Translate("mm_place", "Location", language);
            lblMenuShift.Text = TranslationManager.Translate("csm_interval", "Interval", language);
            lblMenuPrice.Text = TranslationManager.Translate("csg_products_price", "Price", language);
            lblMenuTitle.Text = TranslationManager.Translate("lunch_menu_text", "Menu text", language);
            lblMenuMealDescription.Text = TranslationManager.Translate("lunch_meal_description", "Meal description", language);

            btnEditMenu.Text = TranslationManager.Translate("lunch_edit_menu", "Edit menu", language);
            btnCopyLunch.Text = TranslationManager.Translate("lunch_copy_menu", "Copy menu", language);
            btnNewLunch.Text = TranslationManager.Translate("lunch_new_menu", "New menu", language);
            btnAddSaveLunch.Text = TranslationManager.Translate("mm_save", "Save", language);
            btnIgnoreChanges.Text = TranslationManager.Translate("lunch_ignore_changes", "Ignore changes", language);
            btnRemoveLunch.Text = TranslationManager.Translate("lunch_remove_menu", "Remove menu", language);
            btnImportMenus.Text = TranslationManager.Translate("lunch_import_menus", "Import menus", language);

            // For Slovenian and English only, an ampersand is put before each button text.
            // WinForms then underlines the first letter and makes it an Alt access key.
            if (language.Equals("sl") || language.Equals("en"))
            {
                btnEditMenu.Text = "&" + btnEditMenu.Text;
                btnCopyLunch.Text = "&" + btnCopyLunch.Text;
                btnNewLunch.Text = "&" + btnNewLunch.Text;
                btnAddSaveLunch.Text = "&" + btnAddSaveLunch.Text;
                btnIgnoreChanges.Text = "&" + btnIgnoreChanges.Text;
                btnRemoveLunch.Text = "&" + btnRemoveLunch.Text;
            }

            //tabPage "Changes/Spremembe"
            gbxEnterChangeOrder.Text = TranslationManager.Translate("lunch_enter_edit_order", "Enter / Edit order", language);
            lblChangesUser.Text = TranslationManager.Translate("mm_user", "User", language);
            lblChangesDate.Text = TranslationManager.Translate("mm_date", "Date", language);
            lblChangesLocation.Text = TranslationManager.Translate("mm_place", "Location", language);
            lblChangesSelectedLunch.Text = TranslationManager.Translate("lunch_meal", "Meal", language);
            lblChangesLunch.Text = TranslationManager.Translate("csm_interval", "Interval", language);
            lblChangesFilterUsers.Text = TranslationManager.Translate("lunch_filter", "Filter", language);
            chbUsersUseSubdepartments.Text = TranslationManager.Translate("lunch_include_subdepartments", "Include subdepartments", language);
            btnOrdered.Text = TranslationManager.Translate("lunch_order", "Order", language);
            btnEaten.Text = TranslationManager.Translate("lunch_ate", "Ate", language);

            //tabPage "Reports/Poročila"
            gbxReports.Text = TranslationManager.Translate("mm_reports", "Reports", language);
            lblReportLocation.Text = TranslationManager.Translate("mm_place", "Location", language);
            lblReportLunch.Text = TranslationManager.Translate("csm_interval", "Interval", language);
            lblReportUser.Text = TranslationManager.Translate("mm_user", "User", language);
            lblReportUsersFilter.Text = TranslationManager.Translate("lunch_filter", "Filter", language);
            chbReportsUseSubdepartments.Text = TranslationManager.Translate("lunch_include_subdepartments", "Include subdepartments", language);
            lblReportLunchStatus.Text = TranslationManager.Translate("lunch_state", "State", language);
            lblReportSupplier.Text = TranslationManager.Translate("lunch_supplier", "Supplier", language);
            lblReportFormat.Text = TranslationManager.Translate("output_file_format", "Output file format", language);
            chbShowLunchSummary.Text = TranslationManager.Translate("lunch_show_lunch_summary", "Show lunch summary", language);
            lblReportDateFrom.Text = TranslationManager.Translate("lunch_date_from", "Date from", language);
            lReportDateTo.Text = TranslationManager.Translate("reservations_to", "to", language);
            chbDetailedView.Text = TranslationManager.Translate("lunch_detailed_view", "Detailed view", language);
            btnOrdersReport.Text = TranslationManager.Translate("lunch_orders_report", "Orders report", language);
            btnOrdersReportsByArrivals.Text = TranslationManager.Translate("lunch_orders_report_arrival", "Izpis naročil po prihodih", language);
            btnUserLunchReport.Text = TranslationManager.Translate("lunch_users_report", "Report by users", language);

            //tabPage "Settings"
            if (isSuperHero)
            {
                // The Settings controls are translated only when isSuperHero is set, the same
                // condition under which a Settings tab title is written above.
                tclSettingsPages.TabPages[0].Text = TranslationManager.Translate("lunch_locations_and_timetables", "Locations and timetables", language);
                tclSettingsPages.TabPages[1].Text = TranslationManager.Translate("lunch_arrival_schedules", "Arrival schedules", language);

                dgvSettingsLocationTimetable.Columns[0].HeaderText = TranslationManager.Translate("mm_place", "Location", language);
                dgvSettingsLocationTimetable.Columns[1].HeaderText = TranslationManager.Translate("takit_timetable", "Timetable", language);
                lblSettingsLocation.Text = TranslationManager.Translate("mm_place", "Location", language);
                lblSettingsTimetable.Text = TranslationManager.Translate("takit_timetable", "Timetable", language);
                btnSettingsAddLocationData.Text = TranslationManager.Translate("mm_add", "Add", language);
                btnSettingsRemoveTimetableOnPlace.Text = TranslationManager.Translate("lunch_remove_timetable_on_location", "Remove timetable on location", language);

                dgvSettingsSchedules.Columns[0].HeaderText = TranslationManager.Translate("mm_place", "Location", language);
                dgvSettingsSchedules.Columns[1].HeaderText = TranslationManager.Translate("csm_interval", "Interval", language);
                dgvSettingsSchedules.Columns[2].HeaderText = TranslationManager.Translate("am_fd_arrival", "Arrival", language);
                lblSchedulePlace.Text = TranslationManager.Translate("mm_place", "Location", language);
                lblScheduleInterval.Text = TranslationManager.Translate("csm_interval", "Interval", language);
                lblScheduleArrival.Text = TranslationManager.Translate("am_fd_arrival", "Arrival", language);
                btnAddSchedule.Text = TranslationManager.Translate("mm_add", "Add", language);
                btnRemoveSchedule.Text = TranslationManager.Translate("lunch_remove_arrival_schedule", "Remove arrival schedule", language);
            }

            //tabPage "Export"
            lblExportDateFrom.Text = TranslationManager.Translate("lunch_date_from", "Date from", language);
            lblExportDateTo.Text = TranslationManager.Translate("reservations_to", "to", language);
            lblExportLocation.Text = TranslationManager.Translate("mm_place", "Location", language);
            lblExportUsers.Text = TranslationManager.Translate("mm_users", "Users", language);
            lblExportSupplier.Text = TranslationManager.Translate("lunch_supplier", "Supplier", language);
            lblExportShift.Text = TranslationManager.Translate("csm_interval", "Interval", language);

            //others
            lblReportUserTypeFilter.Text = TranslationManager.Translate("blk_users_filter", "Users filter", language);
            // The items are cleared first so repeated calls don't pile up duplicates. Selecting
            // index 0 makes "All users" the default filter.
            cbReportUserTypeFilter.Items.Clear();
            cbReportUserTypeFilter.Items.Add(TranslationManager.Translate("lunch_all_users", "All users", language));
            cbReportUserTypeFilter.Items.Add(TranslationManager.Translate("lunch_normal_users", "Normal users", language));
            cbReportUserTypeFilter.Items.Add(TranslationManager.Translate("lunch_paying_users", "Paying users", language));
            cbReportUserTypeFilter.SelectedIndex = 0;

            // These fields hold the translated prompt texts and captions used by the message boxes
            // in this file. Until this method has run they hold no translated text.
            chooseSupplier = TranslationManager.Translate("lunch_choose_supplier", "Choose a supplier", language);
            chooseLocation = TranslationManager.Translate("lunch_choose_location", "Choose a location", language);
            chooseInterval = TranslationManager.Translate("lunch_choose_interval", "Choose an interval", language);
            chooseTimetable = TranslationManager.Translate("lunch_choose_timetable", "Choose a timetable", language);
            warning = TranslationManager.Translate("mm_warning", "Warning", language);
            error = TranslationManager.Translate("mm_error", "Error", language);
            notification = TranslationManager.Translate("lunch_notification", "Notification", language);
        }

        /// <summary>
        /// Applies an order change for the chosen date, location and interval to the selected users
        /// or departments, then confirms with a notification.
        /// </summary>
        private void btnOrdered_Click(object sender, EventArgs e)
        {
            // Only emptiness is checked, location first. A typed name that matches no place or
            // interval passes this check, and the lookups below then return null.
            if (cbLocationChanges.Text.Length < 1)
            {
                MessageBox.Show(chooseLocation, warning, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (cbLunchChange.Text.Length < 1)
            {
                MessageBox.Show(chooseInterval, warning, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                DateTime day = dtpChangesDate.Value.Date;
                Place place = lunchPlaces.FirstOrDefault(lp => lp.Name == cbLocationChanges.Text);
                Interval interval = lunchIntervals.FirstOrDefault(li => li.Name == cbLunchChange.Text);
                List<int> users = new List<int>();

                // Index 1 of cbUserChange means the list box shows departments. Every other index
                // treats the selections as individual users. The same userType is passed on so the
                // repository knows which kind of id the list holds.
                int userType = cbUserChange.SelectedIndex;

                //departments
                foreach (int selectecUserIndex in lbxUsersSelect.SelectedIndices)
                {
                    switch (userType)
                    {
                        case 1: //Department
                            // remap turns a list box index into the id of the department or user
                            // it shows.
                            Department dep = DepartmentsRepository.Get(remap[selectecUserIndex], true);
                            if (dep != null)
                            {
                                users.Add(dep.Id);
                                //add the users from subdepartments as well if chbUseSubdepartments.Checked
                                if (chbUsersUseSubdepartments.Checked)
                                {
                                    List<Department> subDeps = DepartmentsRepository.GetAllSubDepartments(dep);
                                    foreach (Department d in subDeps)
                                    {
                                        users.Add(d.Id);
                                    }
                                }

                                // Duplicates are removed after each department. For example,
                                // selecting A and its subdepartment B, with subdepartments
                                // included, collects A, B, C, then B and its own subdepartments
                                // again, which reduces to A, B, C.
                                users = users.Distinct().ToList();
                            }
                            break;
                        default: //Users
                            users.Add(remap[selectecUserIndex]);
                            break;
                    }
                }

                //get lunch
                int lunchMenuID = 0;

                // Index 0 is always the cancel entry added by cbLunchChange_SelectedIndexChanged,
                // so it leaves lunchMenuID at 0. Any other choice is matched by description, day,
                // interval and place.
                if (cbChangeChosenLunch.SelectedIndex != 0)
                {
                    // The menu is matched on its calendar day, so a time part in the stored date
                    // is ignored.
                    LunchMenu lmenu = lunchMenus.FirstOrDefault(lm => lm.LunchDesc == cbChangeChosenLunch.Text && lm.Date.Date == day && lm.IntervalId == interval.Id && lm.PlaceId == place.Id);
                    // A choice with no matching menu also falls back to id 0, the same value the
                    // cancel entry produces.
                    lunchMenuID = lmenu?.Id ?? 0;
                }

                // The same call is made by btnEaten_Click. Only the final argument (1 here, 2
                // there) and the confirmation text differ.
                LunchChangesRepository.ChangeUserLunch(day, place, interval, userType, users, lunchMenuID, 1);
                MessageBox.Show(this, TranslationManager.Translate("lunch_changed_ordered_lunch_for_selected_users", "Changed ordered lunch for selected users", language), notification, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Mirrors btnOrdered_Click step for step: same validation, same collection of user or
        /// department ids and same menu lookup. It passes 2 as the final argument and shows the
        /// served-lunch notification.
        /// </summary>
        private void btnEaten_Click(object sender, EventArgs e)
        {
            if (cbLocationChanges.Text.Length < 1)
            {
                MessageBox.Show(chooseLocation, warning, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (cbLunchChange.Text.Length < 1)
            {
                MessageBox.Show(chooseInterval, warning, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                DateTime day = dtpChangesDate.Value.Date;
                Place place = lunchPlaces.FirstOrDefault(lp => lp.Name == cbLocationChanges.Text);
                Interval interval = lunchIntervals.FirstOrDefault(li => li.Name == cbLunchChange.Text);
                List<int> users = new List<int>();

                int userType = cbUserChange.SelectedIndex;

                //departments
                foreach (int selectecUserIndex in lbxUsersSelect.SelectedIndices)
                {
                    switch (userType)
                    {
                        case 1: //Department
                            Department dep = DepartmentsRepository.Get(remap[selectecUserIndex], true);
                            if (dep != null)
                            {
                                users.Add(dep.Id);
                                //add the users from subdepartments as well if chbUseSubdepartments.Checked
                                if (chbUsersUseSubdepartments.Checked)
                                {
                                    List<Department> subDeps = DepartmentsRepository.GetAllSubDepartments(dep);
                                    foreach (Department d in subDeps)
                                    {
                                        users.Add(d.Id);
                                    }
                                }

                                users = users.Distinct().ToList();
                            }
                            break;
                        default: //Users
                            users.Add(remap[selectecUserIndex]);
                            break;
                    }
                }

                //get lunch
                int lunchMenuID = 0;

                if (cbChangeChosenLunch.SelectedIndex != 0)
                {
                    LunchMenu lmenu = lunchMenus.FirstOrDefault(lm => lm.LunchDesc == cbChangeChosenLunch.Text && lm.Date.Date == day && lm.IntervalId == interval.Id && lm.PlaceId == place.Id);
                    lunchMenuID = lmenu?.Id ?? 0;
                }

                // The final argument 2 is the only input that differs from the ordered path.
                LunchChangesRepository.ChangeUserLunch(day, place, interval, userType, users, lunchMenuID, 2);
                MessageBox.Show(this, TranslationManager.Translate("lunch_changed_served_lunch_for_selected_users", "Changed served lunch for selected users", language), notification, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Rebuilds the meal choices for the Changes tab whenever the interval selection changes,
        /// using the date and location shown at that moment.
        /// </summary>
        private void cbLunchChange_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cancel entry is always added first, so index 0 always exists and always means
            // cancelling the ordered lunch.
            cbChangeChosenLunch.Items.Clear();
            cbChangeChosenLunch.Items.Add(TranslationManager.Translate("lunch_cancel_ordered_lunch", "Cancel ordered Lunch", language));
            if (lunchMenus != null && cbLunchChange.SelectedIndex >= 0 && lunchPlaces.Any(lp => lp.Name == cbLocationChanges.Text))
            {
                // Menus are listed only when the location name is found in lunchPlaces.
                int locationId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbLocationChanges.Text).Id;
                int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == cbLunchChange.Text).Id;
                
                // Only menus on the picked calendar day, for this interval and location, are
                // offered. They are listed by description, the same text btnOrdered_Click and
                // btnEaten_Click use to look them up again.
                List<LunchMenu> menusInPlace = lunchMenus.Where(lm =>
                   lm.Date.Date == dtpChangesDate.Value.Date &&
                   lm.IntervalId == intervalId &&
                   lm.PlaceId == locationId).ToList();

                foreach (LunchMenu m in menusInPlace)
                {
                    cbChangeChosenLunch.Items.Add(m.LunchDesc);
                }
                
            }
            
            // Selecting index 0 resets the choice to the cancel entry after every rebuild. This is
            // always valid because that entry was added unconditionally.
            cbChangeChosenLunch.SelectedIndex = 0;
        }

        private void LunchOverviewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Application.Exit ends the application's message loops and closes every open form, so
            // closing this form ends the whole program.
            Application.Exit();
        }
    } // public partial class LunchOverviewForm
} // namespace Lunch
