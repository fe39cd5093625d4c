/*
 * A Windows Forms screen for a lunch supplier's menus. LoadData fills shared lists (users, places,
 * location data, intervals, suppliers, menus) from the repositories and copies their names into
 * the combo boxes and list boxes of the report, export, changes and settings tabs. The load order
 * matters because later steps read lists that earlier steps fill: places and location data come
 * before intervals, and suppliers, places and intervals all come before menus are drawn into the
 * grid. The menu entry controls use MenuOperation and selectedMenuId to decide whether Save adds a
 * new menu or updates the selected one, and every save reloads the menus from the repository. When
 * isSuperHero is set, "All" entries are added to the filters and timetables, settings and
 * schedules are loaded; when showPrices is clear, the price controls are hidden and saved prices
 * are forced to zero.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Fentevo.Domain.Lunch;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.FentevoLib.Translations;

namespace Lunch
{
    public partial class LunchOverviewForm : Form
    {
        /// <summary>
        /// Owner id passed to every repository query that loads places, suppliers, menus and user
        /// lists; LoadData reads it, so it must be set before LoadData is called.
        /// </summary>
        public int supplierid = -1;
        /// <summary>
        /// Adds the "All locations" and "All suppliers" entries and enables loading of timetables,
        /// settings and schedules in LoadData.
        /// </summary>
        public bool isSuperHero = false;
        /// <summary>
        /// When false, LoadData hides the price label, input, currency label and grid column, and
        /// saved menus get price 0.
        /// </summary>
        public bool showPrices = false;

        /// <summary>
        /// Every user from UsersRepository, shown as the same objects in both the report and the
        /// export user list boxes.
        /// </summary>
        private List<User> lunchUsers;
        /// <summary>
        /// Places of the current supplier; names are looked up here both to fill combo boxes and to
        /// turn a selected name back into a place Id.
        /// </summary>
        private List<Place> lunchPlaces;
        /// <summary>
        /// Menus of the current supplier as last loaded by UpdateMenus; the edit path changes these
        /// cached objects in place before persisting them.
        /// </summary>
        private List<LunchMenu> lunchMenus;
        /// <summary>
        /// Supplier id to display name; save looks up the key by matching the selected name against
        /// the values.
        /// </summary>
        private Dictionary<int, string> distributers;
        /// <summary>
        /// Rows linking a place to a timetable, used to find each place's timetable when collecting
        /// intervals and to fill the settings grid.
        /// </summary>
        private List<LunchPlaceData> LocationData;
        /// <summary>
        /// All timetable-to-interval links, loaded by UpdateLocationLunches and filtered by
        /// timetable in UpdateIntervals.
        /// </summary>
        private List<TimetableInterval> lunchLocationIntervals;
        /// <summary>
        /// Intervals reachable from the supplier's places; this stays null if no location data
        /// exists when UpdateIntervals runs.
        /// </summary>
        private List<Interval> lunchIntervals;
        private List<Interval> placeIntervals;
        private List<Department> departments;
        private List<Department> allDepartments;
        private List<UserList> userList;
        private List<Timetable> timetables;
        private List<LunchSchedule> schedules;
        private int[] remap;

        /// <summary>
        /// Set from the count of the full department list, not the count of the list stored in
        /// departments.
        /// </summary>
        private int numberOfDepartments = 0;
        private Operation MenuOperation;
        /// <summary>
        /// Holds a menu Id, not a grid row index; a negative value makes Save skip the update.
        /// </summary>
        private int selectedMenuId;
        private Fentevo.FentevoLib.Logger.IMessageLog log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger(typeof(LunchOverviewForm));
        /// <summary>
        /// Language code passed to every TranslationManager.Translate call in this form.
        /// </summary>
        public string language = "en";
        /// <summary>
        /// Default English texts shown by the save validation message boxes.
        /// </summary>
        private String chooseSupplier = "Choose a supplier";
        private String chooseLocation = "Choose a location";
        private String chooseInterval = "Choose an interval";
        private String chooseTimetable = "Choose a timetable";
        private String warning = "Warning";
        private String error = "Error";
        private String notification = "Notification";

        private TabPage EnterMenu;
        private TabPage Changes;
        private TabPage Reports;
        private TabPage Settings;
        private TabPage Export;
        private ImageList imageList1;
        private DataGridView dgvMenus;
        private GroupBox gbxEnterChangeOrder;
        private ComboBox cbUserChange;
        private ComboBox cbLunchChange;
        private ComboBox cbLocationChanges;
        private DateTimePicker dtpChangesDate;
        private Label lblChangesUser;
        private Label lblChangesLunch;
        private Label lblChangesLocation;
        private Label lblChangesDate;
        private ComboBox cbChangeChosenLunch;
        private Label lblChangesSelectedLunch;
        private Button btnEaten;
        private Button btnOrdered;
        private GroupBox gbxReports;
        private ListBox lbxReportUsers;
        private ListBox lbxLunchShift;
        private DateTimePicker dtpDateFromReport;
        private ComboBox cbReportLocation;
        private ComboBox cbReportUsers;
        private ComboBox cbSuppliersReport;
        private Label lblReportSupplier;
        private Label lblReportUser;
        private Label lblReportLunch;
        private Label lblReportLocation;
        private Label lReportDateTo;
        private Label lblReportDateFrom;
        private CheckBox chbDetailedView;
        private Button btnUserLunchReport;
        private Button btnOrdersReport;
        private Label lblExportDateFrom;
        private Label lblExportDateTo;
        private DateTimePicker dtpExportFromDate;
        private DateTimePicker dtpExportToDate;
        private ComboBox cbbExportLocation;
        private Label lblExportLocation;
        private ListBox lbxExportLunches;
        private Label lblExportShift;
        private ComboBox cbbExportUsers;
        private Label lblExportUsers;
        private Button btnMakeExport;
        private ComboBox cbbSuppliersExport;
        private Label lblExportSupplier;
        public TabControl tbcMainForm;
        private DateTimePicker dtpDateToReport;
        private ListBox lbxUsersSelect;
        private Label lblReportFormat;
        private ComboBox cbReportFormat;
        private SplitContainer spcSettingsSplitContainer;
        private ComboBox chbSettingsTimetable;
        private ComboBox chbSettingsLocation;
        private Button btnSettingsRemoveTimetableOnPlace;
        private Button btnSettingsAddLocationData;
        private Label lblSettingsTimetable;
        private Label lblSettingsLocation;
        private DataGridView dgvSettingsLocationTimetable;
        private SplitContainer spcMenuEntry;
        private Button btnImportMenus;
        private Label lblMenuCurrency;
        private NumericUpDown nudMenuPrice;
        private Button btnRemoveLunch;
        private Button btnIgnoreChanges;
        private Button btnAddSaveLunch;
        private Button btnNewLunch;
        private Button btnCopyLunch;
        private TextBox tbMenuDescription;
        private Label lblMenuMealDescription;
        private ComboBox cbSupplierMenu;
        private DateTimePicker dtpMenuDate;
        private Label lblMenuPrice;
        private Label lblMenuSupplier;
        private Label lblMenuDate;
        private DataGridViewTextBoxColumn dgvtbplace;
        private DataGridViewTextBoxColumn dgvtbtimetable;
        private Label lblMenuShift;
        private Label lblMenuLocation;
        private ComboBox cbbMenuInterval;
        private ComboBox cbbMenuLocation;
        private TextBox tbxMenuTitle;
        private Label lblMenuTitle;
        private Label lblChangesFilterUsers;
        private TextBox tbxChangesFilterUsers;
        private Label lblReportUsersFilter;
        private TextBox tbxReportUsersFilter;
        private TabControl tclSettingsPages;
        private TabPage tbpLocationsAndTimetables;
        private TabPage tpbLocationIntervalSchedules;
        private SplitContainer sctSettingsSchedules;
        private DataGridView dgvSettingsSchedules;
        private Label lblScheduleInterval;
        private Label lblSchedulePlace;
        private DateTimePicker dtpScheduleArrival;
        private Label lblScheduleArrival;
        private ComboBox cbbSchedulePlace;
        private ComboBox cbbScheduleInterval;
        private Button btnAddSchedule;
        private Button btnRemoveSchedule;
        private DataGridViewTextBoxColumn dgvSchedulesPlace;
        private DataGridViewTextBoxColumn dgvSchedulesInterval;
        private DataGridViewTextBoxColumn dgvSchedulesArrival;
        private Button btnOrdersReportsByArrivals;
        private Button btnEditMenu;
        private DataGridViewTextBoxColumn date;
        private DataGridViewTextBoxColumn supplier;
        private DataGridViewTextBoxColumn location;
        private DataGridViewTextBoxColumn interval;
        private DataGridViewTextBoxColumn menuTitle;
        private DataGridViewTextBoxColumn lunchDescription;
        private DataGridViewTextBoxColumn price;
        private CheckBox chbReportsUseSubdepartments;
        private CheckBox chbUsersUseSubdepartments;
        private Label lblReportLunchStatus;
        private ComboBox cbbReportLunchStatus;
        private ListBox lbxExportUsers;
        private CheckBox chbShowAllMenus;
        private CheckBox chbShowLunchSummary;
        private ComboBox cbReportUserTypeFilter;
        private Label lblReportUserTypeFilter;
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Only builds the controls; no data is loaded until LoadData runs, so supplierid,
        /// isSuperHero, showPrices and language should be set first.
        /// </summary>
        public LunchOverviewForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order is required: UpdateLocationLunches loads the interval links and UpdatePlaces loads
        /// places and location data, both of which UpdateIntervals reads; UpdateSuppliers must come
        /// before UpdateMenus because DisplayMenus maps each menu's SupplierId through
        /// distributers.
        /// </summary>
        public void LoadData()
        {
            UpdateUsers();
            UpdateLocationLunches();
            UpdatePlaces();
            UpdateIntervals();
            UpdateSuppliers();
            UpdateMenus();
            TranslateKeywords();
            LoadDepartments();
            LoadUserLists();
            LoadUserOptions();
            LoadLunchStates();

            // UpdateSettings reads timetables, so UpdateTimetables has to run before it.
            if (isSuperHero)
            {
                UpdateTimetables();
                UpdateSettings();
                UpdateSchedules();
            }


            // Index 0 is "User" in cbUserChange but "All users" in the report and export combos,
            // because LoadUserOptions adds no all-users entry to the changes combo.
            if (cbUserChange.Items.Count > 0)
            { cbUserChange.SelectedIndex = 0; }
            if (cbReportUsers.Items.Count > 0)
            { cbReportUsers.SelectedIndex = 0; }
            if (cbbExportUsers.Items.Count > 0)
            { cbbExportUsers.SelectedIndex = 0; }
            cbReportFormat.SelectedIndex = 0;
            // Added only when the combo is empty, so calling LoadData again does not duplicate the
            // cancel entry.
            if (cbChangeChosenLunch.Items.Count == 0)
                cbChangeChosenLunch.Items.Add(TranslationManager.Translate("lunch_cancel_ordered_lunch", "Cancel ordered Lunch", language)); 
            if (cbbReportLunchStatus.Items.Count > 0)
            { cbbReportLunchStatus.SelectedIndex = 0; }

            dtpChangesDate.Value = DateTime.Now;
            
            // The grid column is found by its name "price".
            if (!showPrices)
            {
                lblMenuPrice.Enabled = false;
                lblMenuPrice.Visible = false;
                nudMenuPrice.Enabled = false;
                nudMenuPrice.Visible = false;
                lblMenuCurrency.Enabled = false;
                lblMenuCurrency.Visible = false;
                dgvMenus.Columns["price"].Visible = false;
            }

            // Menu entry fields start locked; the New button unlocks them.
            DisableMenuEntryOptions();
        }

        /// <summary>
        /// Clears only the title and description; the date, supplier, location, interval and price
        /// keep their previous values as defaults for the new menu.
        /// </summary>
        private void btnNewLunch_Click(object sender, EventArgs e)
        {
            tbxMenuTitle.Text = "";
            tbMenuDescription.Text = "";
            btnAddSaveLunch.Enabled = true;
            btnIgnoreChanges.Enabled = true;
            btnRemoveLunch.Enabled = false;
            EnableMenuEntryOptions();
            MenuOperation = Operation.Add;
            // Clearing the grid selection keeps the new entry separate from any previously
            // selected row.
            dgvMenus.ClearSelection();
        }

        /// <summary>
        /// Validates in a fixed order (supplier, then location, then interval) and stops at the
        /// first empty one with a single warning; nothing is saved and the controls stay unlocked
        /// in that case.
        /// </summary>
        private void btnAddSaveLunch_Click(object sender, EventArgs e)
        {
            if (cbSupplierMenu.Text.Length < 1)
            {
                MessageBox.Show(chooseSupplier, warning, MessageBoxButtons.OK);
            }
            else if (cbbMenuLocation.Text.Length < 1)
            {
                MessageBox.Show(chooseLocation, warning, MessageBoxButtons.OK);
            }
            else if (cbbMenuInterval.Text.Length < 1)
            {
                MessageBox.Show(chooseInterval, warning, MessageBoxButtons.OK);
            }
            else
            {
                if (MenuOperation == Operation.Add)
                {
                    LunchMenu newMenu = new LunchMenu();
                    newMenu.Date = dtpMenuDate.Value.Date;
                    // If no supplier name matches, FirstOrDefault on the dictionary returns the
                    // default pair, so supplierId becomes 0.
                    int supplierId = distributers.FirstOrDefault(x => x.Value == cbSupplierMenu.Text).Key;
                    newMenu.SupplierId = supplierId;
                    // The selected text is matched by name, and when two places share a name the
                    // first one in lunchPlaces wins; intervals below are resolved the same way.
                    int locationId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbbMenuLocation.Text).Id;
                    newMenu.PlaceId = locationId;
                    int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == cbbMenuInterval.Text).Id;
                    newMenu.IntervalId = intervalId;

                    // The price input is ignored while prices are hidden; for example, a hidden
                    // input holding 5.50 still saves a price of 0.
                    if (!showPrices)
                    {
                        newMenu.Price = 0;
                    }
                    else
                    {
                        newMenu.Price = nudMenuPrice.Value;
                    }
                    newMenu.Title = tbxMenuTitle.Text;
                    newMenu.LunchDesc = tbMenuDescription.Text;

                    
                    LunchMenuRepository.AddLunchMenu(newMenu);
                }
                else
                {
                   // A negative selectedMenuId means no menu is selected, and the update is
                   // skipped. The value is compared with menu Id, not a grid row position.
                   if (selectedMenuId < 0)
                    {}
                    else
                    {
                        // Changes the cached object taken from lunchMenus and then sends it to
                        // UpdateMenu; the later UpdateMenus call replaces the cache with fresh
                        // data.
                        LunchMenu updMenu = lunchMenus.FirstOrDefault(men => men.Id == selectedMenuId);
                        updMenu.Date = dtpMenuDate.Value.Date;
                        int supplierId = distributers.FirstOrDefault(x => x.Value == cbSupplierMenu.Text).Key;
                        updMenu.SupplierId = supplierId;
                        int locationId = lunchPlaces.FirstOrDefault(lp => lp.Name == cbbMenuLocation.Text).Id;
                        updMenu.PlaceId = locationId;
                        int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == cbbMenuInterval.Text).Id;
                        updMenu.IntervalId = intervalId;
                        if (!showPrices)
                        {
                            updMenu.Price = 0;
                        }
                        else
                        {
                            updMenu.Price = nudMenuPrice.Value;
                        }
                        updMenu.Title = tbxMenuTitle.Text;
                        updMenu.LunchDesc = tbMenuDescription.Text;
                        LunchMenuRepository.UpdateMenu(updMenu);
                    }
                }
                // Runs after both add and update, so the grid shows stored data, and the form
                // returns to the locked state with no row selected.
                UpdateMenus();
                btnAddSaveLunch.Enabled = false;
                btnIgnoreChanges.Enabled = false;
                btnRemoveLunch.Enabled = false;
                DisableMenuEntryOptions();
                dgvMenus.ClearSelection();
            }
        }

        /// <summary>
        /// The report and export location combos get "All locations" at index 0 for a super user,
        /// so their indexes are shifted by one against lunchPlaces, while cbLocationChanges lines
        /// up with it directly.
        /// </summary>
        private void UpdatePlaces()
        {
            cbbExportLocation.Items.Clear();
            cbReportLocation.Items.Clear();
            if (isSuperHero)
            {
                string allLocations = TranslationManager.Translate("lunch_all_locations", "All locations", language);
                cbReportLocation.Items.Add(allLocations);
                cbbExportLocation.Items.Add(allLocations);
            }
            cbLocationChanges.Items.Clear();
            lunchPlaces = LunchLocationRepository.GetLunchPlacesForSupplier(supplierid);
            // Location data is loaded here as well as in UpdateSettings, because UpdateIntervals,
            // which runs next in LoadData, needs it.
            LocationData = LunchLocationRepository.GetLunchLocationsData();
            foreach (Place p in lunchPlaces)
            {
                cbbExportLocation.Items.Add(p.Name);
                cbReportLocation.Items.Add(p.Name);
                cbLocationChanges.Items.Add(p.Name);
                // The settings and schedule place combos are filled only for a super user, and
                // this method does not clear them first.
                if (isSuperHero)
                {
                    chbSettingsLocation.Items.Add(p.Name);
                    cbbSchedulePlace.Items.Add(p.Name);
                }
            }
            // With a super user and no places, nothing is selected even though "All locations" is
            // present.
            if (lunchPlaces.Count > 0)
            {
                cbbExportLocation.SelectedIndex = 0;
                cbReportLocation.SelectedIndex = 0;
                cbLocationChanges.SelectedIndex = 0;
                if (isSuperHero)
                {
                    chbSettingsLocation.SelectedIndex = 0;
                    cbbSchedulePlace.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Collects intervals across all supplier places: for each place that has a location data
        /// row, it takes that row's timetable, keeps the links for that timetable and fetches each
        /// linked interval; for example, a place on timetable 3 linked to intervals 5 and 6 causes
        /// GetInterval(5) and GetInterval(6).
        /// </summary>
        private void UpdateIntervals()
        {
            foreach (Place p in lunchPlaces)
            {
                // If location data is null or empty, every place is skipped and lunchIntervals is
                // left as it was.
                if (LocationData != null && LocationData.Count > 0)
                {
                    if (LocationData.FirstOrDefault(ld => ld.PlaceId == p.Id) == null)
                        continue;
                    // If a place has several location data rows, only the first one's timetable is
                    // used.
                    int timetableId = LocationData.FirstOrDefault(ld => ld.PlaceId == p.Id).TimetableId;
                    List<TimetableInterval> intervals = lunchLocationIntervals.Where(lli => lli.TimetableId == timetableId).ToList();
                    // The list is created only when needed and never cleared, so later calls add
                    // to what earlier calls collected.
                    if (lunchIntervals == null)
                        lunchIntervals = new List<Interval>();
                    foreach (TimetableInterval i in intervals)
                    {
                        Interval I = TimetablesRepository.GetInterval(i.IntervalId);
                        // Contains relies on Interval's equality to skip intervals that are
                        // already listed when places share a timetable.
                        if (!lunchIntervals.Contains(I))
                            lunchIntervals.Add(I);
                    }
                }
            }
        }

        /// <summary>
        /// Two department lists are loaded: GetAll into departments and GetAllList into
        /// allDepartments, and the count is taken from the latter.
        /// </summary>
        private void LoadDepartments()
        {
            departments = DepartmentsRepository.GetAll();
            allDepartments = DepartmentsRepository.GetAllList();
            numberOfDepartments = allDepartments.Count;
        }

        private void LoadUserLists()
        {
            // Loads only the user lists owned by the current supplier id.
            userList = UserListsRepository.GetByOwner(supplierid, false);
        }

        private void LoadUserOptions()
        //Loads option to choose from when making a report
        {
            // Each combo is cleared before it is filled so repeated loads do not duplicate
            // entries; the translated labels are built once and reused for all three combos.
            cbReportUsers.Items.Clear();
            string allUsers = TranslationManager.Translate("lunch_all_users", "All users", language);
            string user = TranslationManager.Translate("mm_user", "User", language);
            string department = TranslationManager.Translate("mm_department", "Department", language);
            string userLists = TranslationManager.Translate("takit_userlist", "Userlists", language);
            cbReportUsers.Items.Add(allUsers);
            cbReportUsers.Items.Add(user);
            cbReportUsers.Items.Add(department);
            cbReportUsers.Items.Add(userLists);

            cbUserChange.Items.Clear();
            cbUserChange.Items.Add(user);
            cbUserChange.Items.Add(department);
            cbUserChange.Items.Add(userLists);

            cbbExportUsers.Items.Clear();
            cbbExportUsers.Items.Add(allUsers);
            cbbExportUsers.Items.Add(user);
            cbbExportUsers.Items.Add(department);
            cbbExportUsers.Items.Add(userLists);
        }

        private void LoadLunchStates()
        //Loads option to choose from when making a report
        {
            // Five states, with "All states" at index 0, which LoadData selects by default.
            cbbReportLunchStatus.Items.Clear();
            cbbReportLunchStatus.Items.Add(TranslationManager.Translate("lunch_all_states", "All states", language));
            cbbReportLunchStatus.Items.Add(TranslationManager.Translate("lunch_normal", "Normal", language));
            cbbReportLunchStatus.Items.Add(TranslationManager.Translate("lunch_did_not_order", "Did not order", language));
            cbbReportLunchStatus.Items.Add(TranslationManager.Translate("lunch_did_not_eat", "Did not eat", language));
            cbbReportLunchStatus.Items.Add(TranslationManager.Translate("csg_changed", "Changed", language));
        }

        /// <summary>
        /// Always reloads from the repository before redrawing, so the grid never shows edits that
        /// are held only in memory.
        /// </summary>
        private void UpdateMenus()
        { 
            lunchMenus = LunchMenuRepository.GetLunchMenus(supplierid);
            DisplayMenus();
        }

        /// <summary>
        /// Uses distributers, lunchPlaces and lunchIntervals to turn ids into names; any exception
        /// while a row is being built, such as a supplier id missing from distributers, clears the
        /// whole grid and shows one error instead of a partial list.
        /// </summary>
        private void DisplayMenus()
        {
            try
            {
                dgvMenus.Rows.Clear();
                if (chbShowAllMenus.Checked)
                {
                    // Newest first; the price is rounded to two decimals and shown with a euro
                    // sign, so 4.567 is displayed as "4.57 €".
                    foreach (LunchMenu menu in lunchMenus.OrderByDescending(lm => lm.Date))
                    {
                        dgvMenus.Rows.Add(
                            menu.Date,
                            distributers[menu.SupplierId],
                            lunchPlaces.FirstOrDefault(p => p.Id == menu.PlaceId).Name,
                            lunchIntervals.FirstOrDefault(li => li.Id == menu.IntervalId).Name,
                            menu.Title,
                            menu.LunchDesc,
                            Math.Round(menu.Price, 2) + " €");
                    }
                }
                else
                {
                    // Without "show all", only the 200 most recent menus by date are shown.
                    foreach (LunchMenu menu in lunchMenus.OrderByDescending(lm => lm.Date).Take(200))
                    {
                        dgvMenus.Rows.Add(
                            menu.Date,
                            distributers[menu.SupplierId],
                            lunchPlaces.FirstOrDefault(p => p.Id == menu.PlaceId).Name,
                            lunchIntervals.FirstOrDefault(li => li.Id == menu.IntervalId).Name,
                            menu.Title,
                            menu.LunchDesc,
                            Math.Round(menu.Price, 2) + " €");
                    }
                }
            }
            catch (Exception)
            {
                dgvMenus.Rows.Clear();
                MessageBox.Show(TranslationManager.Translate("lunch_error_while_loading_menus", "Error while loading menus", language), error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The same User objects are added to both list boxes, and the first user is selected in
        /// each when any exist.
        /// </summary>
        private void UpdateUsers()
        {
            lbxReportUsers.Items.Clear();
            lbxExportUsers.Items.Clear();
            lunchUsers = UsersRepository.GetAllUsers();

            foreach (User u in lunchUsers)
            {
                lbxReportUsers.Items.Add(u);
                lbxExportUsers.Items.Add(u);
            }
            if (lunchUsers.Count > 0)
            {
                lbxReportUsers.SelectedIndex = 0;
                lbxExportUsers.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The report and export supplier combos get "All suppliers" at index 0 for a super user,
        /// but cbSupplierMenu never does, so only its indexes follow the order of distributers.
        /// </summary>
        private void UpdateSuppliers()
        {
            cbSuppliersReport.Items.Clear();
            cbbSuppliersExport.Items.Clear();
            cbSupplierMenu.Items.Clear();
            if (isSuperHero)
            {
                string allSuppliers = TranslationManager.Translate("lunch_all_suppliers", "All suppliers", language);
                cbSuppliersReport.Items.Add(allSuppliers);
                cbbSuppliersExport.Items.Add(allSuppliers);
            }
            // Both the combo entries and the save lookup in btnAddSaveLunch_Click depend on
            // supplier names in this dictionary.
            distributers = LunchSuppliersRepository.GetLunchSuppliers(supplierid);
            foreach (KeyValuePair<int, string> company in distributers)
            {
                cbSuppliersReport.Items.Add(company.Value);
                cbbSuppliersExport.Items.Add(company.Value);
                cbSupplierMenu.Items.Add(company.Value);
            }

            if (distributers.Count > 0)
            {
                cbSuppliersReport.SelectedIndex = 0;
                cbbSuppliersExport.SelectedIndex = 0;
                cbSupplierMenu.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Loads all timetable-interval links for UpdateIntervals and empties the lunch combo and
        /// the shift list box without refilling them.
        /// </summary>
        private void UpdateLocationLunches()
        {
            lunchLocationIntervals = LunchLocationRepository.GetLocationIntervals();
            cbLunchChange.Items.Clear();
            lbxLunchShift.Items.Clear();
        }

        /// <summary>
        /// Reloads location data and shows one grid row per link, with the place name and timetable
        /// name; it needs lunchPlaces and timetables to be loaded first.
        /// </summary>
        private void UpdateSettings()
        {
            LocationData = LunchLocationRepository.GetLunchLocationsData();
            dgvSettingsLocationTimetable.Rows.Clear();
            foreach (LunchPlaceData lld in LocationData)
            {
                string placename = lunchPlaces.FirstOrDefault(p => p.Id == lld.PlaceId).Name;
                string timetablename = timetables.FirstOrDefault(t => t.Id == lld.TimetableId).Name;
                dgvSettingsLocationTimetable.Rows.Add(placename, timetablename);
            }
        }

        /// <summary>
        /// Fills the settings timetable combo in repository order and selects the first entry when
        /// one exists; UpdateSettings reads the same list for names.
        /// </summary>
        private void UpdateTimetables()
        {
            timetables = LunchLocationRepository.GetLunchTimetables();
            chbSettingsTimetable.Items.Clear();
            foreach (Timetable t in timetables)
            {
                chbSettingsTimetable.Items.Add(t.Name);
            }
            if (timetables.Count > 0)
                chbSettingsTimetable.SelectedIndex = 0;
        }
    }

}
