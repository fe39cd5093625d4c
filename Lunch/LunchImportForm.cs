/*
 * A dialog that the caller builds, fills with LoadData and then shows. LoadData turns each dated
 * row of the sheet into a grid row and a parallel entry in the menus list, which is null when the
 * row cannot be imported. Clicking OK stores each non-null entry through LunchMenuRepository,
 * which writes the data file once per menu. The caller then reads the two public counters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Translations;
using NPOI.SS.UserModel;

namespace Lunch
{
    /// <summary>
    /// Reads lunch menus from the first sheet of an .xls or .xlsx file, in the columns of the menu
    /// grid (date, supplier, location, interval, menu text, meal, price; rows whose first cell is
    /// no date, such as a header, are skipped), shows them, and on OK stores those whose supplier,
    /// location and interval are known. allLunches counts the menus read, addedLunches those stored.
    /// </summary>
    public class LunchImportForm : Form
    {
        /// <summary>
        /// Neither counter is ever reset, so calling LoadData twice counts the rows twice.
        /// </summary>
        public int addedLunches;
        public int allLunches;

        private readonly string fileName;
        private readonly DataGridView dgvImport = new DataGridView();
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();
        /// <summary>
        /// Holds one entry per grid row, in the same order, with null for rows that cannot be
        /// imported.
        /// </summary>
        private readonly List<LunchMenu> menus = new List<LunchMenu>();

        public LunchImportForm(string fileName, string language)
        {
            this.fileName = fileName;

            Text = TranslationManager.Translate("lunch_import_menus", "Import menus", language) + " - " + Path.GetFileName(fileName);
            Size = new Size(1000, 500);
            StartPosition = FormStartPosition.CenterParent;

            dgvImport.Dock = DockStyle.Fill;
            dgvImport.ReadOnly = true;
            dgvImport.AllowUserToAddRows = false;
            dgvImport.RowHeadersVisible = false;
            dgvImport.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dgvImport.Columns.Add("date", TranslationManager.Translate("mm_date", "Date", language));
            dgvImport.Columns.Add("supplier", TranslationManager.Translate("lunch_supplier", "Supplier", language));
            dgvImport.Columns.Add("location", TranslationManager.Translate("mm_place", "Location", language));
            dgvImport.Columns.Add("interval", TranslationManager.Translate("csm_interval", "Interval", language));
            dgvImport.Columns.Add("menuTitle", TranslationManager.Translate("lunch_menu_text", "Menu text", language));
            dgvImport.Columns.Add("lunchDescription", TranslationManager.Translate("lunch_meal", "Meal", language));
            dgvImport.Columns.Add("price", TranslationManager.Translate("csg_products_price", "Price", language));
            // The header is left empty; this column holds the reason a row is not imported.
            dgvImport.Columns.Add("note", "");

            btnOk.Text = TranslationManager.Translate("mm_save", "Save", language);
            btnOk.Dock = DockStyle.Right;
            btnOk.Click += btnOk_Click;
            btnCancel.Text = TranslationManager.Translate("lunch_ignore_changes", "Ignore changes", language);
            btnCancel.Dock = DockStyle.Right;
            btnCancel.Width = 120;
            // Cancel closes the dialog without storing anything from the sheet.
            btnCancel.DialogResult = DialogResult.Cancel;
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 32 };
            buttons.Controls.Add(btnOk);
            buttons.Controls.Add(btnCancel);
            // The grid is added before the bottom panel, so the panel is docked first and the grid
            // fills the space left above it.
            Controls.Add(dgvImport);
            Controls.Add(buttons);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Names are matched exactly, and the first match wins. If intervals is null, no row can be
        /// imported.
        /// </summary>
        public void LoadData(List<Interval> intervals, Dictionary<int, string> suppliers, List<Place> places)
        {
            IWorkbook workbook;
            using (FileStream stream = File.OpenRead(fileName))
            {
                // The whole workbook is read into memory, so the file stream can be closed before
                // the sheet is read.
                workbook = WorkbookFactory.Create(stream);
            }
            ISheet sheet = workbook.GetSheetAt(0);
            DataFormatter formatter = new DataFormatter(CultureInfo.CurrentCulture);
            // LastRowNum is inclusive. GetRow gives null for a row with no cells, and such rows
            // are skipped.
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                DateTime date;
                if (row == null || !TryGetDate(row.GetCell(0), out date))
                    continue;
                // Columns 0 to 6 are read as the text that DataFormatter shows for them in the
                // current culture; a missing cell becomes an empty string.
                string[] cells = Enumerable.Range(0, 7).Select(i => row.GetCell(i) == null ? "" : formatter.FormatCellValue(row.GetCell(i)).Trim()).ToArray();
                allLunches++;

                // When no name matches, FirstOrDefault on the dictionary returns a pair with key 0
                // and a null value, hence the check on supplier.Value below.
                KeyValuePair<int, string> supplier = suppliers.FirstOrDefault(s => s.Value == cells[1]);
                Place place = places.FirstOrDefault(p => p.Name == cells[2]);
                Interval interval = intervals == null ? null : intervals.FirstOrDefault(i => i.Name == cells[3]);
                decimal price;
                // The price is read from the raw cell rather than from its formatted text.
                bool priced = TryGetPrice(row.GetCell(6), out price);
                LunchMenu menu = null;
                if (supplier.Value != null && place != null && interval != null && priced)
                {
                    // Date keeps only the day; TimeFrom and TimeTo keep their defaults, and
                    // AddLunchMenu sets Id later.
                    menu = new LunchMenu { Date = date.Date, SupplierId = supplier.Key, PlaceId = place.Id, IntervalId = interval.Id, Title = cells[4], LunchDesc = cells[5], Price = price };
                }
                // Null entries are added too, so menus stays aligned with the grid rows.
                menus.Add(menu);
                dgvImport.Rows.Add(date.ToShortDateString(), cells[1], cells[2], cells[3], cells[4], cells[5], cells[6],
                    menu == null ? "Not imported: unknown supplier, location, interval or price" : "");
            }
        }

        private static bool TryGetDate(ICell cell, out DateTime date)
        {
            date = DateTime.MinValue;
            if (cell == null)
                return false;
            if (cell.CellType == CellType.Numeric)
            {
                // A numeric cell without date formatting is read as an OLE Automation serial
                // number, so any number in the first column counts as a date.
                date = DateUtil.IsCellDateFormatted(cell) ? cell.DateCellValue.Value : DateTime.FromOADate(cell.NumericCellValue);
                return true;
            }
            // Text is tried in the current culture first, then in the invariant culture; all other
            // cell types, such as blank or formula, give false.
            return cell.CellType == CellType.String
                && (DateTime.TryParse(cell.StringCellValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(cell.StringCellValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out date));
        }

        private static bool TryGetPrice(ICell cell, out decimal price)
        {
            // A missing or empty price cell still counts as priced, so the menu is imported with
            // price 0.
            price = 0;
            if (cell == null)
                return true;
            if (cell.CellType == CellType.Numeric)
            {
                // Adding 0.00m raises the scale to at least two decimal places, so 4.5 becomes
                // 4.50.
                price = (decimal)cell.NumericCellValue + 0.00m;
                return true;
            }
            // The euro sign is stripped before parsing, so "€ 3.20" becomes "3.20". Parsing is
            // tried in the current culture first, then in the invariant culture.
            string text = cell.ToString().Replace("€", "").Trim();
            return text.Length == 0
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out price)
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out price);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Each call assigns the next id and saves the whole file. If one call throws, the
            // menus stored before it stay stored and are already counted in addedLunches.
            foreach (LunchMenu menu in menus.Where(m => m != null))
            {
                LunchMenuRepository.AddLunchMenu(menu);
                addedLunches++;
            }
            // OK tells the caller that the menus were stored and that addedLunches is final.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
