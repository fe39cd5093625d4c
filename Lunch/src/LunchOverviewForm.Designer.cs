namespace Lunch
{
    partial class LunchOverviewForm
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Lunch.LunchOverviewForm));
            this.tbcMainForm = new System.Windows.Forms.TabControl();
            this.EnterMenu = new System.Windows.Forms.TabPage();
            this.spcMenuEntry = new System.Windows.Forms.SplitContainer();
            this.dgvMenus = new System.Windows.Forms.DataGridView();
            this.date = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.supplier = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.location = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.interval = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.menuTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lunchDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.price = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chbShowAllMenus = new System.Windows.Forms.CheckBox();
            this.btnEditMenu = new System.Windows.Forms.Button();
            this.tbxMenuTitle = new System.Windows.Forms.TextBox();
            this.lblMenuTitle = new System.Windows.Forms.Label();
            this.cbbMenuInterval = new System.Windows.Forms.ComboBox();
            this.cbbMenuLocation = new System.Windows.Forms.ComboBox();
            this.lblMenuShift = new System.Windows.Forms.Label();
            this.lblMenuLocation = new System.Windows.Forms.Label();
            this.btnImportMenus = new System.Windows.Forms.Button();
            this.lblMenuCurrency = new System.Windows.Forms.Label();
            this.nudMenuPrice = new System.Windows.Forms.NumericUpDown();
            this.btnRemoveLunch = new System.Windows.Forms.Button();
            this.btnIgnoreChanges = new System.Windows.Forms.Button();
            this.btnAddSaveLunch = new System.Windows.Forms.Button();
            this.btnNewLunch = new System.Windows.Forms.Button();
            this.btnCopyLunch = new System.Windows.Forms.Button();
            this.tbMenuDescription = new System.Windows.Forms.TextBox();
            this.lblMenuMealDescription = new System.Windows.Forms.Label();
            this.cbSupplierMenu = new System.Windows.Forms.ComboBox();
            this.dtpMenuDate = new System.Windows.Forms.DateTimePicker();
            this.lblMenuPrice = new System.Windows.Forms.Label();
            this.lblMenuSupplier = new System.Windows.Forms.Label();
            this.lblMenuDate = new System.Windows.Forms.Label();
            this.Changes = new System.Windows.Forms.TabPage();
            this.gbxEnterChangeOrder = new System.Windows.Forms.GroupBox();
            this.chbUsersUseSubdepartments = new System.Windows.Forms.CheckBox();
            this.tbxChangesFilterUsers = new System.Windows.Forms.TextBox();
            this.lblChangesFilterUsers = new System.Windows.Forms.Label();
            this.lbxUsersSelect = new System.Windows.Forms.ListBox();
            this.btnEaten = new System.Windows.Forms.Button();
            this.btnOrdered = new System.Windows.Forms.Button();
            this.cbChangeChosenLunch = new System.Windows.Forms.ComboBox();
            this.lblChangesSelectedLunch = new System.Windows.Forms.Label();
            this.cbUserChange = new System.Windows.Forms.ComboBox();
            this.cbLunchChange = new System.Windows.Forms.ComboBox();
            this.cbLocationChanges = new System.Windows.Forms.ComboBox();
            this.dtpChangesDate = new System.Windows.Forms.DateTimePicker();
            this.lblChangesUser = new System.Windows.Forms.Label();
            this.lblChangesLunch = new System.Windows.Forms.Label();
            this.lblChangesLocation = new System.Windows.Forms.Label();
            this.lblChangesDate = new System.Windows.Forms.Label();
            this.Reports = new System.Windows.Forms.TabPage();
            this.gbxReports = new System.Windows.Forms.GroupBox();
            this.chbShowLunchSummary = new System.Windows.Forms.CheckBox();
            this.cbbReportLunchStatus = new System.Windows.Forms.ComboBox();
            this.lblReportLunchStatus = new System.Windows.Forms.Label();
            this.chbReportsUseSubdepartments = new System.Windows.Forms.CheckBox();
            this.btnOrdersReportsByArrivals = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tbxReportUsersFilter = new System.Windows.Forms.TextBox();
            this.lblReportUsersFilter = new System.Windows.Forms.Label();
            this.cbReportFormat = new System.Windows.Forms.ComboBox();
            this.lblReportFormat = new System.Windows.Forms.Label();
            this.dtpDateToReport = new System.Windows.Forms.DateTimePicker();
            this.btnUserLunchReport = new System.Windows.Forms.Button();
            this.btnOrdersReport = new System.Windows.Forms.Button();
            this.chbDetailedView = new System.Windows.Forms.CheckBox();
            this.lbxReportUsers = new System.Windows.Forms.ListBox();
            this.lbxLunchShift = new System.Windows.Forms.ListBox();
            this.dtpDateFromReport = new System.Windows.Forms.DateTimePicker();
            this.cbReportLocation = new System.Windows.Forms.ComboBox();
            this.cbReportUsers = new System.Windows.Forms.ComboBox();
            this.cbSuppliersReport = new System.Windows.Forms.ComboBox();
            this.lblReportSupplier = new System.Windows.Forms.Label();
            this.lblReportUser = new System.Windows.Forms.Label();
            this.lblReportLunch = new System.Windows.Forms.Label();
            this.lblReportLocation = new System.Windows.Forms.Label();
            this.lReportDateTo = new System.Windows.Forms.Label();
            this.lblReportDateFrom = new System.Windows.Forms.Label();
            this.Settings = new System.Windows.Forms.TabPage();
            this.tclSettingsPages = new System.Windows.Forms.TabControl();
            this.tbpLocationsAndTimetables = new System.Windows.Forms.TabPage();
            this.spcSettingsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.chbSettingsTimetable = new System.Windows.Forms.ComboBox();
            this.chbSettingsLocation = new System.Windows.Forms.ComboBox();
            this.btnSettingsRemoveTimetableOnPlace = new System.Windows.Forms.Button();
            this.btnSettingsAddLocationData = new System.Windows.Forms.Button();
            this.lblSettingsTimetable = new System.Windows.Forms.Label();
            this.lblSettingsLocation = new System.Windows.Forms.Label();
            this.dgvSettingsLocationTimetable = new System.Windows.Forms.DataGridView();
            this.dgvtbplace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvtbtimetable = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tpbLocationIntervalSchedules = new System.Windows.Forms.TabPage();
            this.sctSettingsSchedules = new System.Windows.Forms.SplitContainer();
            this.btnRemoveSchedule = new System.Windows.Forms.Button();
            this.btnAddSchedule = new System.Windows.Forms.Button();
            this.cbbScheduleInterval = new System.Windows.Forms.ComboBox();
            this.cbbSchedulePlace = new System.Windows.Forms.ComboBox();
            this.dtpScheduleArrival = new System.Windows.Forms.DateTimePicker();
            this.lblScheduleArrival = new System.Windows.Forms.Label();
            this.lblScheduleInterval = new System.Windows.Forms.Label();
            this.lblSchedulePlace = new System.Windows.Forms.Label();
            this.dgvSettingsSchedules = new System.Windows.Forms.DataGridView();
            this.dgvSchedulesPlace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvSchedulesInterval = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvSchedulesArrival = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Export = new System.Windows.Forms.TabPage();
            this.lbxExportUsers = new System.Windows.Forms.ListBox();
            this.btnMakeExport = new System.Windows.Forms.Button();
            this.cbbSuppliersExport = new System.Windows.Forms.ComboBox();
            this.lblExportSupplier = new System.Windows.Forms.Label();
            this.cbbExportUsers = new System.Windows.Forms.ComboBox();
            this.lblExportUsers = new System.Windows.Forms.Label();
            this.lbxExportLunches = new System.Windows.Forms.ListBox();
            this.lblExportShift = new System.Windows.Forms.Label();
            this.cbbExportLocation = new System.Windows.Forms.ComboBox();
            this.lblExportLocation = new System.Windows.Forms.Label();
            this.dtpExportToDate = new System.Windows.Forms.DateTimePicker();
            this.lblExportDateTo = new System.Windows.Forms.Label();
            this.dtpExportFromDate = new System.Windows.Forms.DateTimePicker();
            this.lblExportDateFrom = new System.Windows.Forms.Label();
            this.lblReportUserTypeFilter = new System.Windows.Forms.Label();
            this.cbReportUserTypeFilter = new System.Windows.Forms.ComboBox();
            this.tbcMainForm.SuspendLayout();
            this.EnterMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spcMenuEntry)).BeginInit();
            this.spcMenuEntry.Panel1.SuspendLayout();
            this.spcMenuEntry.Panel2.SuspendLayout();
            this.spcMenuEntry.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMenus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMenuPrice)).BeginInit();
            this.Changes.SuspendLayout();
            this.gbxEnterChangeOrder.SuspendLayout();
            this.Reports.SuspendLayout();
            this.gbxReports.SuspendLayout();
            this.Settings.SuspendLayout();
            this.tclSettingsPages.SuspendLayout();
            this.tbpLocationsAndTimetables.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spcSettingsSplitContainer)).BeginInit();
            this.spcSettingsSplitContainer.Panel1.SuspendLayout();
            this.spcSettingsSplitContainer.Panel2.SuspendLayout();
            this.spcSettingsSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSettingsLocationTimetable)).BeginInit();
            this.tpbLocationIntervalSchedules.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sctSettingsSchedules)).BeginInit();
            this.sctSettingsSchedules.Panel1.SuspendLayout();
            this.sctSettingsSchedules.Panel2.SuspendLayout();
            this.sctSettingsSchedules.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSettingsSchedules)).BeginInit();
            this.Export.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbcMainForm
            // 
            this.tbcMainForm.Controls.Add(this.EnterMenu);
            this.tbcMainForm.Controls.Add(this.Changes);
            this.tbcMainForm.Controls.Add(this.Reports);
            this.tbcMainForm.Controls.Add(this.Settings);
            this.tbcMainForm.Controls.Add(this.Export);
            this.tbcMainForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbcMainForm.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbcMainForm.ImageList = this.imageList1;
            this.tbcMainForm.ItemSize = new System.Drawing.Size(150, 70);
            this.tbcMainForm.Location = new System.Drawing.Point(0, 0);
            this.tbcMainForm.Multiline = true;
            this.tbcMainForm.Name = "tbcMainForm";
            this.tbcMainForm.Padding = new System.Drawing.Point(10, 3);
            this.tbcMainForm.SelectedIndex = 0;
            this.tbcMainForm.Size = new System.Drawing.Size(920, 815);
            this.tbcMainForm.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tbcMainForm.TabIndex = 0;
            // 
            // EnterMenu
            // 
            this.EnterMenu.Controls.Add(this.spcMenuEntry);
            this.EnterMenu.ImageIndex = 1;
            this.EnterMenu.Location = new System.Drawing.Point(4, 74);
            this.EnterMenu.Name = "EnterMenu";
            this.EnterMenu.Padding = new System.Windows.Forms.Padding(3);
            this.EnterMenu.Size = new System.Drawing.Size(912, 737);
            this.EnterMenu.TabIndex = 0;
            this.EnterMenu.Text = "Vnos menijev";
            this.EnterMenu.UseVisualStyleBackColor = true;
            // 
            // spcMenuEntry
            // 
            this.spcMenuEntry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spcMenuEntry.Location = new System.Drawing.Point(3, 3);
            this.spcMenuEntry.Name = "spcMenuEntry";
            this.spcMenuEntry.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spcMenuEntry.Panel1
            // 
            this.spcMenuEntry.Panel1.Controls.Add(this.dgvMenus);
            // 
            // spcMenuEntry.Panel2
            // 
            this.spcMenuEntry.Panel2.Controls.Add(this.chbShowAllMenus);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnEditMenu);
            this.spcMenuEntry.Panel2.Controls.Add(this.tbxMenuTitle);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuTitle);
            this.spcMenuEntry.Panel2.Controls.Add(this.cbbMenuInterval);
            this.spcMenuEntry.Panel2.Controls.Add(this.cbbMenuLocation);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuShift);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuLocation);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnImportMenus);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuCurrency);
            this.spcMenuEntry.Panel2.Controls.Add(this.nudMenuPrice);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnRemoveLunch);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnIgnoreChanges);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnAddSaveLunch);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnNewLunch);
            this.spcMenuEntry.Panel2.Controls.Add(this.btnCopyLunch);
            this.spcMenuEntry.Panel2.Controls.Add(this.tbMenuDescription);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuMealDescription);
            this.spcMenuEntry.Panel2.Controls.Add(this.cbSupplierMenu);
            this.spcMenuEntry.Panel2.Controls.Add(this.dtpMenuDate);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuPrice);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuSupplier);
            this.spcMenuEntry.Panel2.Controls.Add(this.lblMenuDate);
            this.spcMenuEntry.Panel2MinSize = 280;
            this.spcMenuEntry.Size = new System.Drawing.Size(906, 731);
            this.spcMenuEntry.SplitterDistance = 446;
            this.spcMenuEntry.TabIndex = 2;
            // 
            // dgvMenus
            // 
            this.dgvMenus.AllowUserToAddRows = false;
            this.dgvMenus.AllowUserToDeleteRows = false;
            this.dgvMenus.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgvMenus.BackgroundColor = System.Drawing.Color.White;
            this.dgvMenus.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvMenus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMenus.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.date,
            this.supplier,
            this.location,
            this.interval,
            this.menuTitle,
            this.lunchDescription,
            this.price});
            this.dgvMenus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMenus.Location = new System.Drawing.Point(0, 0);
            this.dgvMenus.MultiSelect = false;
            this.dgvMenus.Name = "dgvMenus";
            this.dgvMenus.ReadOnly = true;
            this.dgvMenus.RowHeadersVisible = false;
            this.dgvMenus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMenus.Size = new System.Drawing.Size(906, 446);
            this.dgvMenus.TabIndex = 0;
            this.dgvMenus.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvMenus_CellClick);
            this.dgvMenus.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvMenus_CellDoubleClick);
            this.dgvMenus.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvMenus_CellMouseUp);
            // 
            // date
            // 
            dataGridViewCellStyle1.Format = "dd.MM.yyyy";
            dataGridViewCellStyle1.NullValue = null;
            this.date.DefaultCellStyle = dataGridViewCellStyle1;
            this.date.HeaderText = "Datum";
            this.date.Name = "date";
            this.date.ReadOnly = true;
            // 
            // supplier
            // 
            this.supplier.HeaderText = "Dobavitelj";
            this.supplier.Name = "supplier";
            this.supplier.ReadOnly = true;
            // 
            // location
            // 
            this.location.HeaderText = "Lokacija";
            this.location.Name = "location";
            this.location.ReadOnly = true;
            // 
            // interval
            // 
            this.interval.HeaderText = "Interval";
            this.interval.Name = "interval";
            this.interval.ReadOnly = true;
            // 
            // menuTitle
            // 
            this.menuTitle.HeaderText = "Ime menija";
            this.menuTitle.Name = "menuTitle";
            this.menuTitle.ReadOnly = true;
            // 
            // lunchDescription
            // 
            this.lunchDescription.FillWeight = 300F;
            this.lunchDescription.HeaderText = "Jed";
            this.lunchDescription.MinimumWidth = 100;
            this.lunchDescription.Name = "lunchDescription";
            this.lunchDescription.ReadOnly = true;
            this.lunchDescription.Width = 300;
            // 
            // price
            // 
            this.price.HeaderText = "Cena";
            this.price.Name = "price";
            this.price.ReadOnly = true;
            // 
            // chbShowAllMenus
            // 
            this.chbShowAllMenus.AutoSize = true;
            this.chbShowAllMenus.Location = new System.Drawing.Point(3, 3);
            this.chbShowAllMenus.Name = "chbShowAllMenus";
            this.chbShowAllMenus.Size = new System.Drawing.Size(140, 21);
            this.chbShowAllMenus.TabIndex = 46;
            this.chbShowAllMenus.Text = "Pokaži vse menije";
            this.chbShowAllMenus.UseVisualStyleBackColor = true;
            this.chbShowAllMenus.CheckedChanged += new System.EventHandler(this.chbShowAllMenus_CheckedChanged);
            // 
            // btnEditMenu
            // 
            this.btnEditMenu.Location = new System.Drawing.Point(597, 13);
            this.btnEditMenu.Name = "btnEditMenu";
            this.btnEditMenu.Size = new System.Drawing.Size(205, 35);
            this.btnEditMenu.TabIndex = 35;
            this.btnEditMenu.Text = "&Uredi meni";
            this.btnEditMenu.UseVisualStyleBackColor = true;
            this.btnEditMenu.Click += new System.EventHandler(this.btnEditMenu_Click);
            // 
            // tbxMenuTitle
            // 
            this.tbxMenuTitle.Location = new System.Drawing.Point(330, 57);
            this.tbxMenuTitle.Name = "tbxMenuTitle";
            this.tbxMenuTitle.Size = new System.Drawing.Size(223, 23);
            this.tbxMenuTitle.TabIndex = 33;
            // 
            // lblMenuTitle
            // 
            this.lblMenuTitle.AutoSize = true;
            this.lblMenuTitle.Location = new System.Drawing.Point(327, 30);
            this.lblMenuTitle.Name = "lblMenuTitle";
            this.lblMenuTitle.Size = new System.Drawing.Size(75, 17);
            this.lblMenuTitle.TabIndex = 43;
            this.lblMenuTitle.Text = "Ime menija";
            // 
            // cbbMenuInterval
            // 
            this.cbbMenuInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbMenuInterval.FormattingEnabled = true;
            this.cbbMenuInterval.Location = new System.Drawing.Point(141, 130);
            this.cbbMenuInterval.Name = "cbbMenuInterval";
            this.cbbMenuInterval.Size = new System.Drawing.Size(140, 24);
            this.cbbMenuInterval.TabIndex = 31;
            // 
            // cbbMenuLocation
            // 
            this.cbbMenuLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbMenuLocation.FormattingEnabled = true;
            this.cbbMenuLocation.Location = new System.Drawing.Point(141, 95);
            this.cbbMenuLocation.Name = "cbbMenuLocation";
            this.cbbMenuLocation.Size = new System.Drawing.Size(140, 24);
            this.cbbMenuLocation.TabIndex = 30;
            this.cbbMenuLocation.SelectedIndexChanged += new System.EventHandler(this.cbbMenuLocation_SelectedIndexChanged);
            // 
            // lblMenuShift
            // 
            this.lblMenuShift.AutoSize = true;
            this.lblMenuShift.Location = new System.Drawing.Point(48, 133);
            this.lblMenuShift.Name = "lblMenuShift";
            this.lblMenuShift.Size = new System.Drawing.Size(54, 17);
            this.lblMenuShift.TabIndex = 40;
            this.lblMenuShift.Text = "Interval";
            this.lblMenuShift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMenuLocation
            // 
            this.lblMenuLocation.AutoSize = true;
            this.lblMenuLocation.Location = new System.Drawing.Point(48, 98);
            this.lblMenuLocation.Name = "lblMenuLocation";
            this.lblMenuLocation.Size = new System.Drawing.Size(60, 17);
            this.lblMenuLocation.TabIndex = 39;
            this.lblMenuLocation.Text = "Lokacija";
            this.lblMenuLocation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnImportMenus
            // 
            this.btnImportMenus.Location = new System.Drawing.Point(597, 241);
            this.btnImportMenus.Name = "btnImportMenus";
            this.btnImportMenus.Size = new System.Drawing.Size(205, 35);
            this.btnImportMenus.TabIndex = 45;
            this.btnImportMenus.Text = "Uvozi menije";
            this.btnImportMenus.UseVisualStyleBackColor = true;
            this.btnImportMenus.Click += new System.EventHandler(this.btnImportMenus_Click);
            // 
            // lblMenuCurrency
            // 
            this.lblMenuCurrency.AutoSize = true;
            this.lblMenuCurrency.Location = new System.Drawing.Point(207, 170);
            this.lblMenuCurrency.Name = "lblMenuCurrency";
            this.lblMenuCurrency.Size = new System.Drawing.Size(37, 17);
            this.lblMenuCurrency.TabIndex = 37;
            this.lblMenuCurrency.Text = "EUR";
            // 
            // nudMenuPrice
            // 
            this.nudMenuPrice.DecimalPlaces = 2;
            this.nudMenuPrice.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudMenuPrice.Location = new System.Drawing.Point(141, 167);
            this.nudMenuPrice.Name = "nudMenuPrice";
            this.nudMenuPrice.Size = new System.Drawing.Size(60, 23);
            this.nudMenuPrice.TabIndex = 32;
            this.nudMenuPrice.ThousandsSeparator = true;
            // 
            // btnRemoveLunch
            // 
            this.btnRemoveLunch.Enabled = false;
            this.btnRemoveLunch.Location = new System.Drawing.Point(597, 203);
            this.btnRemoveLunch.Name = "btnRemoveLunch";
            this.btnRemoveLunch.Size = new System.Drawing.Size(205, 35);
            this.btnRemoveLunch.TabIndex = 44;
            this.btnRemoveLunch.Text = "&Briši meni";
            this.btnRemoveLunch.UseVisualStyleBackColor = true;
            this.btnRemoveLunch.Click += new System.EventHandler(this.btnRemoveLunch_Click);
            // 
            // btnIgnoreChanges
            // 
            this.btnIgnoreChanges.Enabled = false;
            this.btnIgnoreChanges.Location = new System.Drawing.Point(597, 165);
            this.btnIgnoreChanges.Name = "btnIgnoreChanges";
            this.btnIgnoreChanges.Size = new System.Drawing.Size(205, 35);
            this.btnIgnoreChanges.TabIndex = 42;
            this.btnIgnoreChanges.Text = "&Zavrzi spremembe";
            this.btnIgnoreChanges.UseVisualStyleBackColor = true;
            this.btnIgnoreChanges.Click += new System.EventHandler(this.btnIgnoreChanges_Click);
            // 
            // btnAddSaveLunch
            // 
            this.btnAddSaveLunch.Enabled = false;
            this.btnAddSaveLunch.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddSaveLunch.Location = new System.Drawing.Point(597, 127);
            this.btnAddSaveLunch.Name = "btnAddSaveLunch";
            this.btnAddSaveLunch.Size = new System.Drawing.Size(205, 35);
            this.btnAddSaveLunch.TabIndex = 41;
            this.btnAddSaveLunch.Text = "&Shrani";
            this.btnAddSaveLunch.UseVisualStyleBackColor = true;
            this.btnAddSaveLunch.Click += new System.EventHandler(this.btnAddSaveLunch_Click);
            // 
            // btnNewLunch
            // 
            this.btnNewLunch.Location = new System.Drawing.Point(597, 89);
            this.btnNewLunch.Name = "btnNewLunch";
            this.btnNewLunch.Size = new System.Drawing.Size(205, 35);
            this.btnNewLunch.TabIndex = 38;
            this.btnNewLunch.Text = "&Nov meni";
            this.btnNewLunch.UseVisualStyleBackColor = true;
            this.btnNewLunch.Click += new System.EventHandler(this.btnNewLunch_Click);
            // 
            // btnCopyLunch
            // 
            this.btnCopyLunch.Location = new System.Drawing.Point(597, 51);
            this.btnCopyLunch.Name = "btnCopyLunch";
            this.btnCopyLunch.Size = new System.Drawing.Size(205, 35);
            this.btnCopyLunch.TabIndex = 36;
            this.btnCopyLunch.Text = "&Kopiraj meni";
            this.btnCopyLunch.UseVisualStyleBackColor = true;
            this.btnCopyLunch.Click += new System.EventHandler(this.btnCopyLunch_Click);
            // 
            // tbMenuDescription
            // 
            this.tbMenuDescription.Location = new System.Drawing.Point(330, 102);
            this.tbMenuDescription.Multiline = true;
            this.tbMenuDescription.Name = "tbMenuDescription";
            this.tbMenuDescription.Size = new System.Drawing.Size(224, 127);
            this.tbMenuDescription.TabIndex = 34;
            // 
            // lblMenuMealDescription
            // 
            this.lblMenuMealDescription.AutoSize = true;
            this.lblMenuMealDescription.Location = new System.Drawing.Point(327, 85);
            this.lblMenuMealDescription.Name = "lblMenuMealDescription";
            this.lblMenuMealDescription.Size = new System.Drawing.Size(63, 17);
            this.lblMenuMealDescription.TabIndex = 29;
            this.lblMenuMealDescription.Text = "Opis jedi";
            // 
            // cbSupplierMenu
            // 
            this.cbSupplierMenu.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSupplierMenu.FormattingEnabled = true;
            this.cbSupplierMenu.Location = new System.Drawing.Point(141, 61);
            this.cbSupplierMenu.Name = "cbSupplierMenu";
            this.cbSupplierMenu.Size = new System.Drawing.Size(140, 24);
            this.cbSupplierMenu.TabIndex = 26;
            this.cbSupplierMenu.SelectedIndexChanged += new System.EventHandler(this.cbSupplierMenu_SelectedIndexChanged);
            // 
            // dtpMenuDate
            // 
            this.dtpMenuDate.CustomFormat = "dd.MM.yyyy";
            this.dtpMenuDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpMenuDate.Location = new System.Drawing.Point(141, 30);
            this.dtpMenuDate.Name = "dtpMenuDate";
            this.dtpMenuDate.Size = new System.Drawing.Size(140, 23);
            this.dtpMenuDate.TabIndex = 25;
            // 
            // lblMenuPrice
            // 
            this.lblMenuPrice.AutoSize = true;
            this.lblMenuPrice.Location = new System.Drawing.Point(48, 169);
            this.lblMenuPrice.Name = "lblMenuPrice";
            this.lblMenuPrice.Size = new System.Drawing.Size(41, 17);
            this.lblMenuPrice.TabIndex = 24;
            this.lblMenuPrice.Text = "Cena";
            this.lblMenuPrice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMenuSupplier
            // 
            this.lblMenuSupplier.AutoSize = true;
            this.lblMenuSupplier.Location = new System.Drawing.Point(48, 67);
            this.lblMenuSupplier.Name = "lblMenuSupplier";
            this.lblMenuSupplier.Size = new System.Drawing.Size(70, 17);
            this.lblMenuSupplier.TabIndex = 21;
            this.lblMenuSupplier.Text = "Dobavitelj";
            this.lblMenuSupplier.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMenuDate
            // 
            this.lblMenuDate.AutoSize = true;
            this.lblMenuDate.Location = new System.Drawing.Point(48, 35);
            this.lblMenuDate.Name = "lblMenuDate";
            this.lblMenuDate.Size = new System.Drawing.Size(49, 17);
            this.lblMenuDate.TabIndex = 20;
            this.lblMenuDate.Text = "Datum";
            this.lblMenuDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Changes
            // 
            this.Changes.Controls.Add(this.gbxEnterChangeOrder);
            this.Changes.ImageIndex = 0;
            this.Changes.Location = new System.Drawing.Point(4, 74);
            this.Changes.Name = "Changes";
            this.Changes.Padding = new System.Windows.Forms.Padding(3);
            this.Changes.Size = new System.Drawing.Size(912, 737);
            this.Changes.TabIndex = 1;
            this.Changes.Text = "Spremembe";
            this.Changes.UseVisualStyleBackColor = true;
            // 
            // gbxEnterChangeOrder
            // 
            this.gbxEnterChangeOrder.Controls.Add(this.chbUsersUseSubdepartments);
            this.gbxEnterChangeOrder.Controls.Add(this.tbxChangesFilterUsers);
            this.gbxEnterChangeOrder.Controls.Add(this.lblChangesFilterUsers);
            this.gbxEnterChangeOrder.Controls.Add(this.lbxUsersSelect);
            this.gbxEnterChangeOrder.Controls.Add(this.btnEaten);
            this.gbxEnterChangeOrder.Controls.Add(this.btnOrdered);
            this.gbxEnterChangeOrder.Controls.Add(this.cbChangeChosenLunch);
            this.gbxEnterChangeOrder.Controls.Add(this.lblChangesSelectedLunch);
            this.gbxEnterChangeOrder.Controls.Add(this.cbUserChange);
            this.gbxEnterChangeOrder.Controls.Add(this.cbLunchChange);
            this.gbxEnterChangeOrder.Controls.Add(this.cbLocationChanges);
            this.gbxEnterChangeOrder.Controls.Add(this.dtpChangesDate);
            this.gbxEnterChangeOrder.Controls.Add(this.lblChangesUser);
            this.gbxEnterChangeOrder.Controls.Add(this.lblChangesLunch);
            this.gbxEnterChangeOrder.Controls.Add(this.lblChangesLocation);
            this.gbxEnterChangeOrder.Controls.Add(this.lblChangesDate);
            this.gbxEnterChangeOrder.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxEnterChangeOrder.Location = new System.Drawing.Point(3, 3);
            this.gbxEnterChangeOrder.Name = "gbxEnterChangeOrder";
            this.gbxEnterChangeOrder.Size = new System.Drawing.Size(906, 442);
            this.gbxEnterChangeOrder.TabIndex = 0;
            this.gbxEnterChangeOrder.TabStop = false;
            this.gbxEnterChangeOrder.Text = "Vnesi / Spremeni naročilo";
            // 
            // chbUsersUseSubdepartments
            // 
            this.chbUsersUseSubdepartments.AutoSize = true;
            this.chbUsersUseSubdepartments.Checked = true;
            this.chbUsersUseSubdepartments.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbUsersUseSubdepartments.Enabled = false;
            this.chbUsersUseSubdepartments.Location = new System.Drawing.Point(422, 384);
            this.chbUsersUseSubdepartments.Name = "chbUsersUseSubdepartments";
            this.chbUsersUseSubdepartments.Size = new System.Drawing.Size(168, 21);
            this.chbUsersUseSubdepartments.TabIndex = 15;
            this.chbUsersUseSubdepartments.Text = "Upoštevaj pododdelke";
            this.chbUsersUseSubdepartments.UseVisualStyleBackColor = true;
            this.chbUsersUseSubdepartments.Visible = false;
            // 
            // tbxChangesFilterUsers
            // 
            this.tbxChangesFilterUsers.Location = new System.Drawing.Point(523, 57);
            this.tbxChangesFilterUsers.Name = "tbxChangesFilterUsers";
            this.tbxChangesFilterUsers.Size = new System.Drawing.Size(219, 23);
            this.tbxChangesFilterUsers.TabIndex = 10;
            this.tbxChangesFilterUsers.TextChanged += new System.EventHandler(this.tbxChangesFilterUsers_TextChanged);
            // 
            // lblChangesFilterUsers
            // 
            this.lblChangesFilterUsers.AutoSize = true;
            this.lblChangesFilterUsers.Location = new System.Drawing.Point(419, 60);
            this.lblChangesFilterUsers.Name = "lblChangesFilterUsers";
            this.lblChangesFilterUsers.Size = new System.Drawing.Size(39, 17);
            this.lblChangesFilterUsers.TabIndex = 13;
            this.lblChangesFilterUsers.Text = "Filter";
            // 
            // lbxUsersSelect
            // 
            this.lbxUsersSelect.FormattingEnabled = true;
            this.lbxUsersSelect.ItemHeight = 16;
            this.lbxUsersSelect.Location = new System.Drawing.Point(422, 93);
            this.lbxUsersSelect.Name = "lbxUsersSelect";
            this.lbxUsersSelect.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxUsersSelect.Size = new System.Drawing.Size(320, 276);
            this.lbxUsersSelect.TabIndex = 11;
            // 
            // btnEaten
            // 
            this.btnEaten.Location = new System.Drawing.Point(191, 359);
            this.btnEaten.Name = "btnEaten";
            this.btnEaten.Size = new System.Drawing.Size(142, 46);
            this.btnEaten.TabIndex = 14;
            this.btnEaten.Text = "Jedel";
            this.btnEaten.UseVisualStyleBackColor = true;
            this.btnEaten.Click += new System.EventHandler(this.btnEaten_Click);
            // 
            // btnOrdered
            // 
            this.btnOrdered.Location = new System.Drawing.Point(30, 359);
            this.btnOrdered.Name = "btnOrdered";
            this.btnOrdered.Size = new System.Drawing.Size(142, 46);
            this.btnOrdered.TabIndex = 12;
            this.btnOrdered.Text = "Naroči";
            this.btnOrdered.UseVisualStyleBackColor = true;
            this.btnOrdered.Click += new System.EventHandler(this.btnOrdered_Click);
            // 
            // cbChangeChosenLunch
            // 
            this.cbChangeChosenLunch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChangeChosenLunch.FormattingEnabled = true;
            this.cbChangeChosenLunch.Location = new System.Drawing.Point(110, 140);
            this.cbChangeChosenLunch.Name = "cbChangeChosenLunch";
            this.cbChangeChosenLunch.Size = new System.Drawing.Size(223, 24);
            this.cbChangeChosenLunch.TabIndex = 7;
            // 
            // lblChangesSelectedLunch
            // 
            this.lblChangesSelectedLunch.AutoSize = true;
            this.lblChangesSelectedLunch.Location = new System.Drawing.Point(15, 143);
            this.lblChangesSelectedLunch.Name = "lblChangesSelectedLunch";
            this.lblChangesSelectedLunch.Size = new System.Drawing.Size(31, 17);
            this.lblChangesSelectedLunch.TabIndex = 8;
            this.lblChangesSelectedLunch.Text = "Jed";
            // 
            // cbUserChange
            // 
            this.cbUserChange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUserChange.FormattingEnabled = true;
            this.cbUserChange.Items.AddRange(new object[] {
            "Uporabnik",
            "Oddelek",
            "Seznam"});
            this.cbUserChange.Location = new System.Drawing.Point(523, 25);
            this.cbUserChange.Name = "cbUserChange";
            this.cbUserChange.Size = new System.Drawing.Size(219, 24);
            this.cbUserChange.TabIndex = 9;
            this.cbUserChange.SelectedIndexChanged += new System.EventHandler(this.cbUserChange_SelectedIndexChanged);
            // 
            // cbLunchChange
            // 
            this.cbLunchChange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLunchChange.FormattingEnabled = true;
            this.cbLunchChange.Location = new System.Drawing.Point(110, 98);
            this.cbLunchChange.Name = "cbLunchChange";
            this.cbLunchChange.Size = new System.Drawing.Size(223, 24);
            this.cbLunchChange.TabIndex = 6;
            this.cbLunchChange.SelectedIndexChanged += new System.EventHandler(this.cbLunchChange_SelectedIndexChanged);
            // 
            // cbLocationChanges
            // 
            this.cbLocationChanges.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLocationChanges.FormattingEnabled = true;
            this.cbLocationChanges.Location = new System.Drawing.Point(110, 59);
            this.cbLocationChanges.Name = "cbLocationChanges";
            this.cbLocationChanges.Size = new System.Drawing.Size(223, 24);
            this.cbLocationChanges.TabIndex = 5;
            this.cbLocationChanges.SelectedIndexChanged += new System.EventHandler(this.cbLocationChanges_SelectedIndexChanged);
            // 
            // dtpChangesDate
            // 
            this.dtpChangesDate.CustomFormat = "dd.MM.yyyy";
            this.dtpChangesDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpChangesDate.Location = new System.Drawing.Point(110, 22);
            this.dtpChangesDate.Name = "dtpChangesDate";
            this.dtpChangesDate.Size = new System.Drawing.Size(223, 23);
            this.dtpChangesDate.TabIndex = 4;
            this.dtpChangesDate.ValueChanged += new System.EventHandler(this.dtpChangesDate_ValueChanged);
            // 
            // lblChangesUser
            // 
            this.lblChangesUser.AutoSize = true;
            this.lblChangesUser.Location = new System.Drawing.Point(419, 28);
            this.lblChangesUser.Name = "lblChangesUser";
            this.lblChangesUser.Size = new System.Drawing.Size(73, 17);
            this.lblChangesUser.TabIndex = 3;
            this.lblChangesUser.Text = "Uporabnik";
            // 
            // lblChangesLunch
            // 
            this.lblChangesLunch.AutoSize = true;
            this.lblChangesLunch.Location = new System.Drawing.Point(15, 101);
            this.lblChangesLunch.Name = "lblChangesLunch";
            this.lblChangesLunch.Size = new System.Drawing.Size(54, 17);
            this.lblChangesLunch.TabIndex = 2;
            this.lblChangesLunch.Text = "Interval";
            // 
            // lblChangesLocation
            // 
            this.lblChangesLocation.AutoSize = true;
            this.lblChangesLocation.Location = new System.Drawing.Point(15, 62);
            this.lblChangesLocation.Name = "lblChangesLocation";
            this.lblChangesLocation.Size = new System.Drawing.Size(60, 17);
            this.lblChangesLocation.TabIndex = 1;
            this.lblChangesLocation.Text = "Lokacija";
            // 
            // lblChangesDate
            // 
            this.lblChangesDate.AutoSize = true;
            this.lblChangesDate.Location = new System.Drawing.Point(15, 28);
            this.lblChangesDate.Name = "lblChangesDate";
            this.lblChangesDate.Size = new System.Drawing.Size(49, 17);
            this.lblChangesDate.TabIndex = 0;
            this.lblChangesDate.Text = "Datum";
            // 
            // Reports
            // 
            this.Reports.Controls.Add(this.gbxReports);
            this.Reports.ImageIndex = 4;
            this.Reports.Location = new System.Drawing.Point(4, 74);
            this.Reports.Name = "Reports";
            this.Reports.Size = new System.Drawing.Size(912, 737);
            this.Reports.TabIndex = 2;
            this.Reports.Text = "Poročila";
            this.Reports.UseVisualStyleBackColor = true;
            // 
            // gbxReports
            // 
            this.gbxReports.Controls.Add(this.cbReportUserTypeFilter);
            this.gbxReports.Controls.Add(this.lblReportUserTypeFilter);
            this.gbxReports.Controls.Add(this.chbShowLunchSummary);
            this.gbxReports.Controls.Add(this.cbbReportLunchStatus);
            this.gbxReports.Controls.Add(this.lblReportLunchStatus);
            this.gbxReports.Controls.Add(this.chbReportsUseSubdepartments);
            this.gbxReports.Controls.Add(this.btnOrdersReportsByArrivals);
            this.gbxReports.Controls.Add(this.tbxReportUsersFilter);
            this.gbxReports.Controls.Add(this.lblReportUsersFilter);
            this.gbxReports.Controls.Add(this.cbReportFormat);
            this.gbxReports.Controls.Add(this.lblReportFormat);
            this.gbxReports.Controls.Add(this.dtpDateToReport);
            this.gbxReports.Controls.Add(this.btnUserLunchReport);
            this.gbxReports.Controls.Add(this.btnOrdersReport);
            this.gbxReports.Controls.Add(this.chbDetailedView);
            this.gbxReports.Controls.Add(this.lbxReportUsers);
            this.gbxReports.Controls.Add(this.lbxLunchShift);
            this.gbxReports.Controls.Add(this.dtpDateFromReport);
            this.gbxReports.Controls.Add(this.cbReportLocation);
            this.gbxReports.Controls.Add(this.cbReportUsers);
            this.gbxReports.Controls.Add(this.cbSuppliersReport);
            this.gbxReports.Controls.Add(this.lblReportSupplier);
            this.gbxReports.Controls.Add(this.lblReportUser);
            this.gbxReports.Controls.Add(this.lblReportLunch);
            this.gbxReports.Controls.Add(this.lblReportLocation);
            this.gbxReports.Controls.Add(this.lReportDateTo);
            this.gbxReports.Controls.Add(this.lblReportDateFrom);
            this.gbxReports.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxReports.Location = new System.Drawing.Point(0, 0);
            this.gbxReports.Name = "gbxReports";
            this.gbxReports.Size = new System.Drawing.Size(912, 661);
            this.gbxReports.TabIndex = 0;
            this.gbxReports.TabStop = false;
            this.gbxReports.Text = "Poročila";
            // 
            // chbShowLunchSummary
            // 
            this.chbShowLunchSummary.AutoSize = true;
            this.chbShowLunchSummary.Checked = true;
            this.chbShowLunchSummary.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbShowLunchSummary.Location = new System.Drawing.Point(155, 406);
            this.chbShowLunchSummary.Name = "chbShowLunchSummary";
            this.chbShowLunchSummary.Size = new System.Drawing.Size(166, 21);
            this.chbShowLunchSummary.TabIndex = 24;
            this.chbShowLunchSummary.Text = "Prikaži povzetek malic";
            this.chbShowLunchSummary.UseVisualStyleBackColor = true;
            // 
            // cbbReportLunchStatus
            // 
            this.cbbReportLunchStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbReportLunchStatus.FormattingEnabled = true;
            this.cbbReportLunchStatus.Items.AddRange(new object[] {
            "Vsa stanja",
            "Normalno",
            "Ni naročil",
            "Ni jedel",
            "Spremenjeno"});
            this.cbbReportLunchStatus.Location = new System.Drawing.Point(155, 310);
            this.cbbReportLunchStatus.Name = "cbbReportLunchStatus";
            this.cbbReportLunchStatus.Size = new System.Drawing.Size(232, 24);
            this.cbbReportLunchStatus.TabIndex = 23;
            // 
            // lblReportLunchStatus
            // 
            this.lblReportLunchStatus.AutoSize = true;
            this.lblReportLunchStatus.Location = new System.Drawing.Point(17, 313);
            this.lblReportLunchStatus.Name = "lblReportLunchStatus";
            this.lblReportLunchStatus.Size = new System.Drawing.Size(48, 17);
            this.lblReportLunchStatus.TabIndex = 22;
            this.lblReportLunchStatus.Text = "Stanje";
            this.lblReportLunchStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chbReportsUseSubdepartments
            // 
            this.chbReportsUseSubdepartments.AutoSize = true;
            this.chbReportsUseSubdepartments.Checked = true;
            this.chbReportsUseSubdepartments.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbReportsUseSubdepartments.Enabled = false;
            this.chbReportsUseSubdepartments.Location = new System.Drawing.Point(494, 375);
            this.chbReportsUseSubdepartments.Name = "chbReportsUseSubdepartments";
            this.chbReportsUseSubdepartments.Size = new System.Drawing.Size(168, 21);
            this.chbReportsUseSubdepartments.TabIndex = 21;
            this.chbReportsUseSubdepartments.Text = "Upoštevaj pododdelke";
            this.chbReportsUseSubdepartments.UseVisualStyleBackColor = true;
            this.chbReportsUseSubdepartments.Visible = false;
            // 
            // btnOrdersReportsByArrivals
            // 
            this.btnOrdersReportsByArrivals.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOrdersReportsByArrivals.ImageKey = "report2.png";
            this.btnOrdersReportsByArrivals.ImageList = this.imageList1;
            this.btnOrdersReportsByArrivals.Location = new System.Drawing.Point(152, 587);
            this.btnOrdersReportsByArrivals.Name = "btnOrdersReportsByArrivals";
            this.btnOrdersReportsByArrivals.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.btnOrdersReportsByArrivals.Size = new System.Drawing.Size(235, 54);
            this.btnOrdersReportsByArrivals.TabIndex = 20;
            this.btnOrdersReportsByArrivals.Text = "Izpis naročil po prihodih";
            this.btnOrdersReportsByArrivals.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnOrdersReportsByArrivals.UseVisualStyleBackColor = true;
            this.btnOrdersReportsByArrivals.Click += new System.EventHandler(this.btnLunchReportsByArrivals_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "ChangeLunch.png");
            this.imageList1.Images.SetKeyName(1, "EnterLunch.png");
            this.imageList1.Images.SetKeyName(2, "Export.png");
            this.imageList1.Images.SetKeyName(3, "logout128.png");
            this.imageList1.Images.SetKeyName(4, "reports.png");
            this.imageList1.Images.SetKeyName(5, "settings.png");
            this.imageList1.Images.SetKeyName(6, "report2.png");
            this.imageList1.Images.SetKeyName(7, "reportUsers.png");
            // 
            // tbxReportUsersFilter
            // 
            this.tbxReportUsersFilter.Location = new System.Drawing.Point(494, 95);
            this.tbxReportUsersFilter.Name = "tbxReportUsersFilter";
            this.tbxReportUsersFilter.Size = new System.Drawing.Size(290, 23);
            this.tbxReportUsersFilter.TabIndex = 14;
            this.tbxReportUsersFilter.TextChanged += new System.EventHandler(this.tbxReportUsersFilter_TextChanged);
            // 
            // lblReportUsersFilter
            // 
            this.lblReportUsersFilter.AutoSize = true;
            this.lblReportUsersFilter.Location = new System.Drawing.Point(406, 98);
            this.lblReportUsersFilter.Name = "lblReportUsersFilter";
            this.lblReportUsersFilter.Size = new System.Drawing.Size(39, 17);
            this.lblReportUsersFilter.TabIndex = 18;
            this.lblReportUsersFilter.Text = "Filter";
            // 
            // cbReportFormat
            // 
            this.cbReportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReportFormat.FormattingEnabled = true;
            this.cbReportFormat.Items.AddRange(new object[] {
            "Portable document format (.pdf)",
            "Excel Worksheet (.xls)",
            "Excel Worksheet (.xlsx)",
            "Comma separated values (.csv)",
            "Open document spreadsheet (.ods)"});
            this.cbReportFormat.Location = new System.Drawing.Point(155, 467);
            this.cbReportFormat.Name = "cbReportFormat";
            this.cbReportFormat.Size = new System.Drawing.Size(232, 24);
            this.cbReportFormat.TabIndex = 12;
            // 
            // lblReportFormat
            // 
            this.lblReportFormat.AutoSize = true;
            this.lblReportFormat.Location = new System.Drawing.Point(17, 470);
            this.lblReportFormat.Name = "lblReportFormat";
            this.lblReportFormat.Size = new System.Drawing.Size(92, 17);
            this.lblReportFormat.TabIndex = 16;
            this.lblReportFormat.Text = "Format izpisa";
            // 
            // dtpDateToReport
            // 
            this.dtpDateToReport.CustomFormat = "dd.MM.yyyy";
            this.dtpDateToReport.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDateToReport.Location = new System.Drawing.Point(337, 24);
            this.dtpDateToReport.MinDate = new System.DateTime(2016, 11, 1, 0, 0, 0, 0);
            this.dtpDateToReport.Name = "dtpDateToReport";
            this.dtpDateToReport.Size = new System.Drawing.Size(148, 23);
            this.dtpDateToReport.TabIndex = 7;
            // 
            // btnUserLunchReport
            // 
            this.btnUserLunchReport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUserLunchReport.ImageIndex = 7;
            this.btnUserLunchReport.ImageList = this.imageList1;
            this.btnUserLunchReport.Location = new System.Drawing.Point(494, 507);
            this.btnUserLunchReport.Name = "btnUserLunchReport";
            this.btnUserLunchReport.Size = new System.Drawing.Size(290, 54);
            this.btnUserLunchReport.TabIndex = 19;
            this.btnUserLunchReport.Text = "Izpis po uporabnikih";
            this.btnUserLunchReport.UseVisualStyleBackColor = true;
            this.btnUserLunchReport.Click += new System.EventHandler(this.btnUserLunchReport_Click);
            // 
            // btnOrdersReport
            // 
            this.btnOrdersReport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOrdersReport.ImageIndex = 6;
            this.btnOrdersReport.ImageList = this.imageList1;
            this.btnOrdersReport.Location = new System.Drawing.Point(152, 507);
            this.btnOrdersReport.Name = "btnOrdersReport";
            this.btnOrdersReport.Size = new System.Drawing.Size(235, 54);
            this.btnOrdersReport.TabIndex = 17;
            this.btnOrdersReport.Text = "Izpis naročil";
            this.btnOrdersReport.UseVisualStyleBackColor = true;
            this.btnOrdersReport.Click += new System.EventHandler(this.btnOrdersReport_Click);
            // 
            // chbDetailedView
            // 
            this.chbDetailedView.AutoSize = true;
            this.chbDetailedView.Location = new System.Drawing.Point(155, 379);
            this.chbDetailedView.Name = "chbDetailedView";
            this.chbDetailedView.Size = new System.Drawing.Size(121, 21);
            this.chbDetailedView.TabIndex = 11;
            this.chbDetailedView.Text = "Podroben izpis";
            this.chbDetailedView.UseVisualStyleBackColor = true;
            // 
            // lbxReportUsers
            // 
            this.lbxReportUsers.FormattingEnabled = true;
            this.lbxReportUsers.ItemHeight = 16;
            this.lbxReportUsers.Location = new System.Drawing.Point(494, 124);
            this.lbxReportUsers.Name = "lbxReportUsers";
            this.lbxReportUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxReportUsers.Size = new System.Drawing.Size(290, 244);
            this.lbxReportUsers.TabIndex = 15;
            // 
            // lbxLunchShift
            // 
            this.lbxLunchShift.FormattingEnabled = true;
            this.lbxLunchShift.ItemHeight = 16;
            this.lbxLunchShift.Location = new System.Drawing.Point(155, 98);
            this.lbxLunchShift.Name = "lbxLunchShift";
            this.lbxLunchShift.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lbxLunchShift.Size = new System.Drawing.Size(232, 196);
            this.lbxLunchShift.TabIndex = 9;
            // 
            // dtpDateFromReport
            // 
            this.dtpDateFromReport.CustomFormat = "dd.MM.yyyy";
            this.dtpDateFromReport.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDateFromReport.Location = new System.Drawing.Point(155, 24);
            this.dtpDateFromReport.Name = "dtpDateFromReport";
            this.dtpDateFromReport.Size = new System.Drawing.Size(148, 23);
            this.dtpDateFromReport.TabIndex = 6;
            // 
            // cbReportLocation
            // 
            this.cbReportLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReportLocation.FormattingEnabled = true;
            this.cbReportLocation.Items.AddRange(new object[] {
            "Vse lokacije"});
            this.cbReportLocation.Location = new System.Drawing.Point(155, 61);
            this.cbReportLocation.Name = "cbReportLocation";
            this.cbReportLocation.Size = new System.Drawing.Size(232, 24);
            this.cbReportLocation.TabIndex = 8;
            this.cbReportLocation.SelectedIndexChanged += new System.EventHandler(this.cbReportLocation_SelectedIndexChanged);
            // 
            // cbReportUsers
            // 
            this.cbReportUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReportUsers.FormattingEnabled = true;
            this.cbReportUsers.Items.AddRange(new object[] {
            "Vsi uporabniki",
            "Uporabnik",
            "Oddelek",
            "Seznam"});
            this.cbReportUsers.Location = new System.Drawing.Point(494, 61);
            this.cbReportUsers.Name = "cbReportUsers";
            this.cbReportUsers.Size = new System.Drawing.Size(290, 24);
            this.cbReportUsers.TabIndex = 13;
            this.cbReportUsers.SelectedIndexChanged += new System.EventHandler(this.cbReportUsers_SelectedIndexChanged);
            // 
            // cbSuppliersReport
            // 
            this.cbSuppliersReport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSuppliersReport.FormattingEnabled = true;
            this.cbSuppliersReport.Items.AddRange(new object[] {
            "Vsi dobavitelji"});
            this.cbSuppliersReport.Location = new System.Drawing.Point(155, 349);
            this.cbSuppliersReport.Name = "cbSuppliersReport";
            this.cbSuppliersReport.Size = new System.Drawing.Size(232, 24);
            this.cbSuppliersReport.TabIndex = 10;
            // 
            // lblReportSupplier
            // 
            this.lblReportSupplier.AutoSize = true;
            this.lblReportSupplier.Location = new System.Drawing.Point(17, 351);
            this.lblReportSupplier.Name = "lblReportSupplier";
            this.lblReportSupplier.Size = new System.Drawing.Size(70, 17);
            this.lblReportSupplier.TabIndex = 5;
            this.lblReportSupplier.Text = "Dobavitelj";
            // 
            // lblReportUser
            // 
            this.lblReportUser.AutoSize = true;
            this.lblReportUser.Location = new System.Drawing.Point(406, 64);
            this.lblReportUser.Name = "lblReportUser";
            this.lblReportUser.Size = new System.Drawing.Size(73, 17);
            this.lblReportUser.TabIndex = 4;
            this.lblReportUser.Text = "Uporabnik";
            // 
            // lblReportLunch
            // 
            this.lblReportLunch.AutoSize = true;
            this.lblReportLunch.Location = new System.Drawing.Point(17, 101);
            this.lblReportLunch.Name = "lblReportLunch";
            this.lblReportLunch.Size = new System.Drawing.Size(54, 17);
            this.lblReportLunch.TabIndex = 3;
            this.lblReportLunch.Text = "Interval";
            // 
            // lblReportLocation
            // 
            this.lblReportLocation.AutoSize = true;
            this.lblReportLocation.Location = new System.Drawing.Point(17, 64);
            this.lblReportLocation.Name = "lblReportLocation";
            this.lblReportLocation.Size = new System.Drawing.Size(60, 17);
            this.lblReportLocation.TabIndex = 2;
            this.lblReportLocation.Text = "Lokacija";
            // 
            // lReportDateTo
            // 
            this.lReportDateTo.AutoSize = true;
            this.lReportDateTo.Location = new System.Drawing.Point(309, 28);
            this.lReportDateTo.Name = "lReportDateTo";
            this.lReportDateTo.Size = new System.Drawing.Size(24, 17);
            this.lReportDateTo.TabIndex = 1;
            this.lReportDateTo.Text = "do";
            // 
            // lblReportDateFrom
            // 
            this.lblReportDateFrom.AutoSize = true;
            this.lblReportDateFrom.Location = new System.Drawing.Point(18, 29);
            this.lblReportDateFrom.Name = "lblReportDateFrom";
            this.lblReportDateFrom.Size = new System.Drawing.Size(69, 17);
            this.lblReportDateFrom.TabIndex = 0;
            this.lblReportDateFrom.Text = "Datum od";
            // 
            // Settings
            // 
            this.Settings.Controls.Add(this.tclSettingsPages);
            this.Settings.ImageIndex = 5;
            this.Settings.Location = new System.Drawing.Point(4, 74);
            this.Settings.Name = "Settings";
            this.Settings.Size = new System.Drawing.Size(912, 737);
            this.Settings.TabIndex = 3;
            this.Settings.Text = "Nastavitve";
            this.Settings.UseVisualStyleBackColor = true;
            // 
            // tclSettingsPages
            // 
            this.tclSettingsPages.Controls.Add(this.tbpLocationsAndTimetables);
            this.tclSettingsPages.Controls.Add(this.tpbLocationIntervalSchedules);
            this.tclSettingsPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tclSettingsPages.ItemSize = new System.Drawing.Size(110, 30);
            this.tclSettingsPages.Location = new System.Drawing.Point(0, 0);
            this.tclSettingsPages.Name = "tclSettingsPages";
            this.tclSettingsPages.SelectedIndex = 0;
            this.tclSettingsPages.Size = new System.Drawing.Size(912, 737);
            this.tclSettingsPages.TabIndex = 1;
            // 
            // tbpLocationsAndTimetables
            // 
            this.tbpLocationsAndTimetables.Controls.Add(this.spcSettingsSplitContainer);
            this.tbpLocationsAndTimetables.Location = new System.Drawing.Point(4, 34);
            this.tbpLocationsAndTimetables.Name = "tbpLocationsAndTimetables";
            this.tbpLocationsAndTimetables.Padding = new System.Windows.Forms.Padding(3);
            this.tbpLocationsAndTimetables.Size = new System.Drawing.Size(904, 699);
            this.tbpLocationsAndTimetables.TabIndex = 0;
            this.tbpLocationsAndTimetables.Text = "Lokacije in urniki";
            this.tbpLocationsAndTimetables.UseVisualStyleBackColor = true;
            // 
            // spcSettingsSplitContainer
            // 
            this.spcSettingsSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spcSettingsSplitContainer.Location = new System.Drawing.Point(3, 3);
            this.spcSettingsSplitContainer.Name = "spcSettingsSplitContainer";
            // 
            // spcSettingsSplitContainer.Panel1
            // 
            this.spcSettingsSplitContainer.Panel1.Controls.Add(this.chbSettingsTimetable);
            this.spcSettingsSplitContainer.Panel1.Controls.Add(this.chbSettingsLocation);
            this.spcSettingsSplitContainer.Panel1.Controls.Add(this.btnSettingsRemoveTimetableOnPlace);
            this.spcSettingsSplitContainer.Panel1.Controls.Add(this.btnSettingsAddLocationData);
            this.spcSettingsSplitContainer.Panel1.Controls.Add(this.lblSettingsTimetable);
            this.spcSettingsSplitContainer.Panel1.Controls.Add(this.lblSettingsLocation);
            // 
            // spcSettingsSplitContainer.Panel2
            // 
            this.spcSettingsSplitContainer.Panel2.Controls.Add(this.dgvSettingsLocationTimetable);
            this.spcSettingsSplitContainer.Size = new System.Drawing.Size(898, 693);
            this.spcSettingsSplitContainer.SplitterDistance = 299;
            this.spcSettingsSplitContainer.TabIndex = 0;
            // 
            // chbSettingsTimetable
            // 
            this.chbSettingsTimetable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chbSettingsTimetable.FormattingEnabled = true;
            this.chbSettingsTimetable.Location = new System.Drawing.Point(99, 79);
            this.chbSettingsTimetable.Name = "chbSettingsTimetable";
            this.chbSettingsTimetable.Size = new System.Drawing.Size(157, 24);
            this.chbSettingsTimetable.TabIndex = 11;
            // 
            // chbSettingsLocation
            // 
            this.chbSettingsLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chbSettingsLocation.FormattingEnabled = true;
            this.chbSettingsLocation.Location = new System.Drawing.Point(99, 47);
            this.chbSettingsLocation.Name = "chbSettingsLocation";
            this.chbSettingsLocation.Size = new System.Drawing.Size(157, 24);
            this.chbSettingsLocation.TabIndex = 10;
            // 
            // btnSettingsRemoveTimetableOnPlace
            // 
            this.btnSettingsRemoveTimetableOnPlace.Location = new System.Drawing.Point(49, 154);
            this.btnSettingsRemoveTimetableOnPlace.Name = "btnSettingsRemoveTimetableOnPlace";
            this.btnSettingsRemoveTimetableOnPlace.Size = new System.Drawing.Size(183, 26);
            this.btnSettingsRemoveTimetableOnPlace.TabIndex = 9;
            this.btnSettingsRemoveTimetableOnPlace.Text = "Odstrani urnik na lokaciji";
            this.btnSettingsRemoveTimetableOnPlace.UseVisualStyleBackColor = true;
            this.btnSettingsRemoveTimetableOnPlace.Click += new System.EventHandler(this.btnSettingsRemoveTimetableOnPlace_Click);
            // 
            // btnSettingsAddLocationData
            // 
            this.btnSettingsAddLocationData.Location = new System.Drawing.Point(99, 122);
            this.btnSettingsAddLocationData.Name = "btnSettingsAddLocationData";
            this.btnSettingsAddLocationData.Size = new System.Drawing.Size(78, 26);
            this.btnSettingsAddLocationData.TabIndex = 8;
            this.btnSettingsAddLocationData.Text = "Dodaj";
            this.btnSettingsAddLocationData.UseVisualStyleBackColor = true;
            this.btnSettingsAddLocationData.Click += new System.EventHandler(this.btnSettingsAddLocationData_Click);
            // 
            // lblSettingsTimetable
            // 
            this.lblSettingsTimetable.AutoSize = true;
            this.lblSettingsTimetable.Location = new System.Drawing.Point(16, 82);
            this.lblSettingsTimetable.Name = "lblSettingsTimetable";
            this.lblSettingsTimetable.Size = new System.Drawing.Size(41, 17);
            this.lblSettingsTimetable.TabIndex = 7;
            this.lblSettingsTimetable.Text = "Urnik";
            // 
            // lblSettingsLocation
            // 
            this.lblSettingsLocation.AutoSize = true;
            this.lblSettingsLocation.Location = new System.Drawing.Point(16, 54);
            this.lblSettingsLocation.Name = "lblSettingsLocation";
            this.lblSettingsLocation.Size = new System.Drawing.Size(60, 17);
            this.lblSettingsLocation.TabIndex = 6;
            this.lblSettingsLocation.Text = "Lokacija";
            // 
            // dgvSettingsLocationTimetable
            // 
            this.dgvSettingsLocationTimetable.AllowUserToAddRows = false;
            this.dgvSettingsLocationTimetable.AllowUserToDeleteRows = false;
            this.dgvSettingsLocationTimetable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSettingsLocationTimetable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvtbplace,
            this.dgvtbtimetable});
            this.dgvSettingsLocationTimetable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSettingsLocationTimetable.Location = new System.Drawing.Point(0, 0);
            this.dgvSettingsLocationTimetable.Name = "dgvSettingsLocationTimetable";
            this.dgvSettingsLocationTimetable.ReadOnly = true;
            this.dgvSettingsLocationTimetable.Size = new System.Drawing.Size(595, 693);
            this.dgvSettingsLocationTimetable.TabIndex = 1;
            // 
            // dgvtbplace
            // 
            this.dgvtbplace.HeaderText = "Lokacija";
            this.dgvtbplace.Name = "dgvtbplace";
            this.dgvtbplace.ReadOnly = true;
            this.dgvtbplace.Width = 250;
            // 
            // dgvtbtimetable
            // 
            this.dgvtbtimetable.HeaderText = "Urnik";
            this.dgvtbtimetable.Name = "dgvtbtimetable";
            this.dgvtbtimetable.ReadOnly = true;
            this.dgvtbtimetable.Width = 250;
            // 
            // tpbLocationIntervalSchedules
            // 
            this.tpbLocationIntervalSchedules.Controls.Add(this.sctSettingsSchedules);
            this.tpbLocationIntervalSchedules.Location = new System.Drawing.Point(4, 34);
            this.tpbLocationIntervalSchedules.Name = "tpbLocationIntervalSchedules";
            this.tpbLocationIntervalSchedules.Padding = new System.Windows.Forms.Padding(3);
            this.tpbLocationIntervalSchedules.Size = new System.Drawing.Size(904, 699);
            this.tpbLocationIntervalSchedules.TabIndex = 1;
            this.tpbLocationIntervalSchedules.Text = "Prihodi na malice";
            this.tpbLocationIntervalSchedules.UseVisualStyleBackColor = true;
            // 
            // sctSettingsSchedules
            // 
            this.sctSettingsSchedules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sctSettingsSchedules.Location = new System.Drawing.Point(3, 3);
            this.sctSettingsSchedules.Name = "sctSettingsSchedules";
            // 
            // sctSettingsSchedules.Panel1
            // 
            this.sctSettingsSchedules.Panel1.Controls.Add(this.btnRemoveSchedule);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.btnAddSchedule);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.cbbScheduleInterval);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.cbbSchedulePlace);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.dtpScheduleArrival);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.lblScheduleArrival);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.lblScheduleInterval);
            this.sctSettingsSchedules.Panel1.Controls.Add(this.lblSchedulePlace);
            // 
            // sctSettingsSchedules.Panel2
            // 
            this.sctSettingsSchedules.Panel2.Controls.Add(this.dgvSettingsSchedules);
            this.sctSettingsSchedules.Size = new System.Drawing.Size(898, 693);
            this.sctSettingsSchedules.SplitterDistance = 299;
            this.sctSettingsSchedules.TabIndex = 0;
            // 
            // btnRemoveSchedule
            // 
            this.btnRemoveSchedule.Location = new System.Drawing.Point(54, 240);
            this.btnRemoveSchedule.Name = "btnRemoveSchedule";
            this.btnRemoveSchedule.Size = new System.Drawing.Size(209, 32);
            this.btnRemoveSchedule.TabIndex = 7;
            this.btnRemoveSchedule.Text = "Odstrani prihod";
            this.btnRemoveSchedule.UseVisualStyleBackColor = true;
            this.btnRemoveSchedule.Click += new System.EventHandler(this.btnRemoveSchedule_Click);
            // 
            // btnAddSchedule
            // 
            this.btnAddSchedule.Location = new System.Drawing.Point(54, 193);
            this.btnAddSchedule.Name = "btnAddSchedule";
            this.btnAddSchedule.Size = new System.Drawing.Size(209, 32);
            this.btnAddSchedule.TabIndex = 6;
            this.btnAddSchedule.Text = "Dodaj";
            this.btnAddSchedule.UseVisualStyleBackColor = true;
            this.btnAddSchedule.Click += new System.EventHandler(this.btnAddSchedule_Click);
            // 
            // cbbScheduleInterval
            // 
            this.cbbScheduleInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbScheduleInterval.FormattingEnabled = true;
            this.cbbScheduleInterval.Location = new System.Drawing.Point(107, 94);
            this.cbbScheduleInterval.Name = "cbbScheduleInterval";
            this.cbbScheduleInterval.Size = new System.Drawing.Size(156, 24);
            this.cbbScheduleInterval.TabIndex = 5;
            this.cbbScheduleInterval.SelectedIndexChanged += new System.EventHandler(this.cbbScheduleInterval_SelectedIndexChanged);
            // 
            // cbbSchedulePlace
            // 
            this.cbbSchedulePlace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbSchedulePlace.FormattingEnabled = true;
            this.cbbSchedulePlace.Location = new System.Drawing.Point(107, 53);
            this.cbbSchedulePlace.Name = "cbbSchedulePlace";
            this.cbbSchedulePlace.Size = new System.Drawing.Size(156, 24);
            this.cbbSchedulePlace.TabIndex = 4;
            this.cbbSchedulePlace.SelectedIndexChanged += new System.EventHandler(this.cbbSchedulePlace_SelectedIndexChanged);
            // 
            // dtpScheduleArrival
            // 
            this.dtpScheduleArrival.CustomFormat = "HH:mm";
            this.dtpScheduleArrival.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpScheduleArrival.Location = new System.Drawing.Point(107, 132);
            this.dtpScheduleArrival.MaxDate = new System.DateTime(2016, 11, 17, 12, 0, 0, 0);
            this.dtpScheduleArrival.MinDate = new System.DateTime(2016, 11, 17, 10, 0, 0, 0);
            this.dtpScheduleArrival.Name = "dtpScheduleArrival";
            this.dtpScheduleArrival.ShowUpDown = true;
            this.dtpScheduleArrival.Size = new System.Drawing.Size(156, 23);
            this.dtpScheduleArrival.TabIndex = 3;
            this.dtpScheduleArrival.Value = new System.DateTime(2016, 11, 17, 12, 0, 0, 0);
            // 
            // lblScheduleArrival
            // 
            this.lblScheduleArrival.AutoSize = true;
            this.lblScheduleArrival.Location = new System.Drawing.Point(32, 137);
            this.lblScheduleArrival.Name = "lblScheduleArrival";
            this.lblScheduleArrival.Size = new System.Drawing.Size(49, 17);
            this.lblScheduleArrival.TabIndex = 2;
            this.lblScheduleArrival.Text = "Prihod";
            // 
            // lblScheduleInterval
            // 
            this.lblScheduleInterval.AutoSize = true;
            this.lblScheduleInterval.Location = new System.Drawing.Point(30, 97);
            this.lblScheduleInterval.Name = "lblScheduleInterval";
            this.lblScheduleInterval.Size = new System.Drawing.Size(48, 17);
            this.lblScheduleInterval.TabIndex = 1;
            this.lblScheduleInterval.Text = "Malica";
            // 
            // lblSchedulePlace
            // 
            this.lblSchedulePlace.AutoSize = true;
            this.lblSchedulePlace.Location = new System.Drawing.Point(30, 56);
            this.lblSchedulePlace.Name = "lblSchedulePlace";
            this.lblSchedulePlace.Size = new System.Drawing.Size(60, 17);
            this.lblSchedulePlace.TabIndex = 0;
            this.lblSchedulePlace.Text = "Lokacija";
            // 
            // dgvSettingsSchedules
            // 
            this.dgvSettingsSchedules.AllowUserToAddRows = false;
            this.dgvSettingsSchedules.AllowUserToDeleteRows = false;
            this.dgvSettingsSchedules.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSettingsSchedules.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvSchedulesPlace,
            this.dgvSchedulesInterval,
            this.dgvSchedulesArrival});
            this.dgvSettingsSchedules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvSettingsSchedules.Location = new System.Drawing.Point(0, 0);
            this.dgvSettingsSchedules.Name = "dgvSettingsSchedules";
            this.dgvSettingsSchedules.ReadOnly = true;
            this.dgvSettingsSchedules.Size = new System.Drawing.Size(595, 693);
            this.dgvSettingsSchedules.TabIndex = 0;
            // 
            // dgvSchedulesPlace
            // 
            this.dgvSchedulesPlace.HeaderText = "Lokacija";
            this.dgvSchedulesPlace.Name = "dgvSchedulesPlace";
            this.dgvSchedulesPlace.ReadOnly = true;
            this.dgvSchedulesPlace.Width = 200;
            // 
            // dgvSchedulesInterval
            // 
            this.dgvSchedulesInterval.HeaderText = "Malica";
            this.dgvSchedulesInterval.Name = "dgvSchedulesInterval";
            this.dgvSchedulesInterval.ReadOnly = true;
            this.dgvSchedulesInterval.Width = 200;
            // 
            // dgvSchedulesArrival
            // 
            this.dgvSchedulesArrival.HeaderText = "Prihod";
            this.dgvSchedulesArrival.Name = "dgvSchedulesArrival";
            this.dgvSchedulesArrival.ReadOnly = true;
            // 
            // Export
            // 
            this.Export.Controls.Add(this.lbxExportUsers);
            this.Export.Controls.Add(this.btnMakeExport);
            this.Export.Controls.Add(this.cbbSuppliersExport);
            this.Export.Controls.Add(this.lblExportSupplier);
            this.Export.Controls.Add(this.cbbExportUsers);
            this.Export.Controls.Add(this.lblExportUsers);
            this.Export.Controls.Add(this.lbxExportLunches);
            this.Export.Controls.Add(this.lblExportShift);
            this.Export.Controls.Add(this.cbbExportLocation);
            this.Export.Controls.Add(this.lblExportLocation);
            this.Export.Controls.Add(this.dtpExportToDate);
            this.Export.Controls.Add(this.lblExportDateTo);
            this.Export.Controls.Add(this.dtpExportFromDate);
            this.Export.Controls.Add(this.lblExportDateFrom);
            this.Export.ImageIndex = 2;
            this.Export.Location = new System.Drawing.Point(4, 74);
            this.Export.Name = "Export";
            this.Export.Size = new System.Drawing.Size(912, 737);
            this.Export.TabIndex = 4;
            this.Export.Text = "Izvoz";
            this.Export.UseVisualStyleBackColor = true;
            // 
            // lbxExportUsers
            // 
            this.lbxExportUsers.FormattingEnabled = true;
            this.lbxExportUsers.ItemHeight = 16;
            this.lbxExportUsers.Location = new System.Drawing.Point(516, 114);
            this.lbxExportUsers.Name = "lbxExportUsers";
            this.lbxExportUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxExportUsers.Size = new System.Drawing.Size(254, 196);
            this.lbxExportUsers.TabIndex = 13;
            // 
            // btnMakeExport
            // 
            this.btnMakeExport.Location = new System.Drawing.Point(174, 384);
            this.btnMakeExport.Name = "btnMakeExport";
            this.btnMakeExport.Size = new System.Drawing.Size(195, 48);
            this.btnMakeExport.TabIndex = 12;
            this.btnMakeExport.Text = "Izvoz";
            this.btnMakeExport.UseVisualStyleBackColor = true;
            this.btnMakeExport.Click += new System.EventHandler(this.btnMakeExport_Click);
            // 
            // cbbSuppliersExport
            // 
            this.cbbSuppliersExport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbSuppliersExport.FormattingEnabled = true;
            this.cbbSuppliersExport.Items.AddRange(new object[] {
            "Vsi dobavitelji"});
            this.cbbSuppliersExport.Location = new System.Drawing.Point(141, 329);
            this.cbbSuppliersExport.Name = "cbbSuppliersExport";
            this.cbbSuppliersExport.Size = new System.Drawing.Size(254, 24);
            this.cbbSuppliersExport.TabIndex = 11;
            // 
            // lblExportSupplier
            // 
            this.lblExportSupplier.AutoSize = true;
            this.lblExportSupplier.Location = new System.Drawing.Point(65, 332);
            this.lblExportSupplier.Name = "lblExportSupplier";
            this.lblExportSupplier.Size = new System.Drawing.Size(70, 17);
            this.lblExportSupplier.TabIndex = 10;
            this.lblExportSupplier.Text = "Dobavitelj";
            // 
            // cbbExportUsers
            // 
            this.cbbExportUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbExportUsers.FormattingEnabled = true;
            this.cbbExportUsers.Items.AddRange(new object[] {
            "Vsi uporabniki",
            "Uporabnik",
            "Oddelek",
            "Seznam"});
            this.cbbExportUsers.Location = new System.Drawing.Point(516, 75);
            this.cbbExportUsers.Name = "cbbExportUsers";
            this.cbbExportUsers.Size = new System.Drawing.Size(254, 24);
            this.cbbExportUsers.TabIndex = 9;
            this.cbbExportUsers.SelectedIndexChanged += new System.EventHandler(this.cbbExportUsers_SelectedIndexChanged);
            // 
            // lblExportUsers
            // 
            this.lblExportUsers.AutoSize = true;
            this.lblExportUsers.Location = new System.Drawing.Point(434, 78);
            this.lblExportUsers.Name = "lblExportUsers";
            this.lblExportUsers.Size = new System.Drawing.Size(76, 17);
            this.lblExportUsers.TabIndex = 8;
            this.lblExportUsers.Text = "Uporabniki";
            // 
            // lbxExportLunches
            // 
            this.lbxExportLunches.FormattingEnabled = true;
            this.lbxExportLunches.ItemHeight = 16;
            this.lbxExportLunches.Location = new System.Drawing.Point(141, 114);
            this.lbxExportLunches.Name = "lbxExportLunches";
            this.lbxExportLunches.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxExportLunches.Size = new System.Drawing.Size(254, 196);
            this.lbxExportLunches.TabIndex = 7;
            // 
            // lblExportShift
            // 
            this.lblExportShift.AutoSize = true;
            this.lblExportShift.Location = new System.Drawing.Point(66, 114);
            this.lblExportShift.Name = "lblExportShift";
            this.lblExportShift.Size = new System.Drawing.Size(54, 17);
            this.lblExportShift.TabIndex = 6;
            this.lblExportShift.Text = "Interval";
            // 
            // cbbExportLocation
            // 
            this.cbbExportLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbExportLocation.FormattingEnabled = true;
            this.cbbExportLocation.Items.AddRange(new object[] {
            "Vse lokacije"});
            this.cbbExportLocation.Location = new System.Drawing.Point(141, 75);
            this.cbbExportLocation.Name = "cbbExportLocation";
            this.cbbExportLocation.Size = new System.Drawing.Size(254, 24);
            this.cbbExportLocation.TabIndex = 5;
            this.cbbExportLocation.SelectedIndexChanged += new System.EventHandler(this.cbbExportLocation_SelectedIndexChanged);
            // 
            // lblExportLocation
            // 
            this.lblExportLocation.AutoSize = true;
            this.lblExportLocation.Location = new System.Drawing.Point(65, 78);
            this.lblExportLocation.Name = "lblExportLocation";
            this.lblExportLocation.Size = new System.Drawing.Size(60, 17);
            this.lblExportLocation.TabIndex = 4;
            this.lblExportLocation.Text = "Lokacija";
            // 
            // dtpExportToDate
            // 
            this.dtpExportToDate.CustomFormat = "dd.MM.yyyy";
            this.dtpExportToDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpExportToDate.Location = new System.Drawing.Point(290, 34);
            this.dtpExportToDate.Name = "dtpExportToDate";
            this.dtpExportToDate.Size = new System.Drawing.Size(105, 23);
            this.dtpExportToDate.TabIndex = 3;
            // 
            // lblExportDateTo
            // 
            this.lblExportDateTo.AutoSize = true;
            this.lblExportDateTo.Location = new System.Drawing.Point(265, 38);
            this.lblExportDateTo.Name = "lblExportDateTo";
            this.lblExportDateTo.Size = new System.Drawing.Size(24, 17);
            this.lblExportDateTo.TabIndex = 2;
            this.lblExportDateTo.Text = "do";
            // 
            // dtpExportFromDate
            // 
            this.dtpExportFromDate.CustomFormat = "dd.MM.yyyy";
            this.dtpExportFromDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpExportFromDate.Location = new System.Drawing.Point(141, 34);
            this.dtpExportFromDate.Name = "dtpExportFromDate";
            this.dtpExportFromDate.Size = new System.Drawing.Size(105, 23);
            this.dtpExportFromDate.TabIndex = 1;
            // 
            // lblExportDateFrom
            // 
            this.lblExportDateFrom.AutoSize = true;
            this.lblExportDateFrom.Location = new System.Drawing.Point(66, 39);
            this.lblExportDateFrom.Name = "lblExportDateFrom";
            this.lblExportDateFrom.Size = new System.Drawing.Size(69, 17);
            this.lblExportDateFrom.TabIndex = 0;
            this.lblExportDateFrom.Text = "Datum od";
            // 
            // lblReportUserTypeFilter
            // 
            this.lblReportUserTypeFilter.AutoSize = true;
            this.lblReportUserTypeFilter.Location = new System.Drawing.Point(17, 433);
            this.lblReportUserTypeFilter.Name = "lblReportUserTypeFilter";
            this.lblReportUserTypeFilter.Size = new System.Drawing.Size(121, 17);
            this.lblReportUserTypeFilter.TabIndex = 25;
            this.lblReportUserTypeFilter.Text = "Filter uporabnikov";
            // 
            // cbReportUserTypeFilter
            // 
            this.cbReportUserTypeFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReportUserTypeFilter.FormattingEnabled = true;
            this.cbReportUserTypeFilter.Items.AddRange(new object[] {
            "Vsi uporabniki",
            "Običajni uporabniki",
            "Samoplačniki"});
            this.cbReportUserTypeFilter.Location = new System.Drawing.Point(155, 430);
            this.cbReportUserTypeFilter.Name = "cbReportUserTypeFilter";
            this.cbReportUserTypeFilter.Size = new System.Drawing.Size(232, 24);
            this.cbReportUserTypeFilter.TabIndex = 26;
            // 
            // LunchOverviewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(920, 815);
            this.Controls.Add(this.tbcMainForm);            
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(936, 40);
            this.Name = "LunchOverviewForm";
            this.Text = "Malice";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LunchOverviewForm_FormClosed);
            this.tbcMainForm.ResumeLayout(false);
            this.EnterMenu.ResumeLayout(false);
            this.spcMenuEntry.Panel1.ResumeLayout(false);
            this.spcMenuEntry.Panel2.ResumeLayout(false);
            this.spcMenuEntry.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spcMenuEntry)).EndInit();
            this.spcMenuEntry.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMenus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMenuPrice)).EndInit();
            this.Changes.ResumeLayout(false);
            this.gbxEnterChangeOrder.ResumeLayout(false);
            this.gbxEnterChangeOrder.PerformLayout();
            this.Reports.ResumeLayout(false);
            this.gbxReports.ResumeLayout(false);
            this.gbxReports.PerformLayout();
            this.Settings.ResumeLayout(false);
            this.tclSettingsPages.ResumeLayout(false);
            this.tbpLocationsAndTimetables.ResumeLayout(false);
            this.spcSettingsSplitContainer.Panel1.ResumeLayout(false);
            this.spcSettingsSplitContainer.Panel1.PerformLayout();
            this.spcSettingsSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spcSettingsSplitContainer)).EndInit();
            this.spcSettingsSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSettingsLocationTimetable)).EndInit();
            this.tpbLocationIntervalSchedules.ResumeLayout(false);
            this.sctSettingsSchedules.Panel1.ResumeLayout(false);
            this.sctSettingsSchedules.Panel1.PerformLayout();
            this.sctSettingsSchedules.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sctSettingsSchedules)).EndInit();
            this.sctSettingsSchedules.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSettingsSchedules)).EndInit();
            this.Export.ResumeLayout(false);
            this.Export.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
