/*
 * Imports menus into a LunchApp's store from files written to the temp folder, then checks which
 * rows were added. The spreadsheet test builds the same sheet as xls (HSSF) or xlsx (XSSF) with
 * NPOI, runs LunchImportForm on it and presses OK by reflection. The text test writes
 * semicolon-separated lines and passes the file to ReadTXTFile. The place, interval and supplier
 * ids checked are those of the data the app has loaded. A row naming an unknown place, and one
 * text row, are expected to be left out.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Lunch.Tests
{
    public class ImportTests
    {
        [Theory]
        [InlineData("xls")]
        [InlineData("xlsx")]
        public void ImportMenusFromASpreadsheet(string extension)
        {
            using (LunchApp app = new LunchApp())
            {
                // A GUID in the name keeps runs from sharing a file; the extension also picks the
                // workbook format below.
                string file = Path.Combine(Path.GetTempPath(), "menus-" + Guid.NewGuid().ToString("N") + "." + extension);
                IWorkbook workbook = extension == "xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Menus");
                // Row 0 is a header. Row 1 has a real date cell and a numeric price. Row 2 gives
                // both as text, the price with a euro sign. Row 3 names a place the app does not
                // know.
                object[][] rows =
                {
                    new object[] { "Date", "Supplier", "Location", "Interval", "Menu text", "Meal", "Price" },
                    new object[] { new DateTime(2026, 12, 21), "Kitchen Central", "Main canteen", "Lunch", "Menu 1", "Lentil stew", 4.8 },
                    new object[] { "22/12/2026", "Bistro Green", "Office cafe", "Early lunch", "Daily", "Pizza", "5.20 €" },
                    new object[] { new DateTime(2026, 12, 21), "Kitchen Central", "Nowhere", "Lunch", "Menu 2", "Soup", 3.0 },
                };
                // Spreadsheets store dates as numbers, and this dd.mm.yyyy style is what marks
                // such a cell as a date when read back.
                ICellStyle dateStyle = workbook.CreateCellStyle();
                dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("dd.mm.yyyy");
                for (int r = 0; r < rows.Length; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        ICell cell = row.CreateCell(c);
                        if (rows[r][c] is DateTime) { cell.SetCellValue((DateTime)rows[r][c]); cell.CellStyle = dateStyle; }
                        else if (rows[r][c] is double) cell.SetCellValue((double)rows[r][c]);
                        else cell.SetCellValue((string)rows[r][c]);
                    }
                }
                // The workbook is written and the stream closed before the import form opens the
                // file.
                using (FileStream stream = File.Create(file))
                    workbook.Write(stream);

                // What btnImportMenus_Click does with the chosen file, then OK in the import window.
                LunchImportForm import = new LunchImportForm(file, app.Form.language);
                import.LoadData(app.Get<System.Collections.Generic.List<Interval>>("lunchIntervals"), app.Get<System.Collections.Generic.Dictionary<int, string>>("distributers"), app.Get<System.Collections.Generic.List<Place>>("lunchPlaces"));
                // btnOk_Click is private, so it is invoked through reflection, with the form as
                // sender.
                typeof(LunchImportForm).GetMethod("btnOk_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(import, new object[] { import, EventArgs.Empty });
                Assert.Equal(DialogResult.OK, import.DialogResult);
                // Two of the three data rows are added; the header is not counted, and the Nowhere
                // row is counted but not added.
                Assert.Equal(new[] { 2, 3 }, new[] { import.addedLunches, import.allLunches });
                // Main canteen and Lunch map to place and interval 1, and Kitchen Central to
                // supplier 1; the date cell comes back as the day with no time.
                Assert.Contains(DataStore.Data.Menus, m => m.LunchDesc == "Lentil stew" && m.Date == new DateTime(2026, 12, 21) && m.PlaceId == 1 && m.IntervalId == 1 && m.SupplierId == 1 && m.Price == 4.8m && m.Title == "Menu 1");
                // The text date 22/12/2026 and the text price "5.20 €" are expected to parse as 22
                // Dec and 5.20.
                Assert.Contains(DataStore.Data.Menus, m => m.LunchDesc == "Pizza" && m.Date == new DateTime(2026, 12, 22) && m.PlaceId == 2 && m.IntervalId == 2 && m.SupplierId == 2 && m.Price == 5.20m);
                Assert.DoesNotContain(DataStore.Data.Menus, m => m.LunchDesc == "Soup");
                // UpdateMenus refreshes the menu grid after the import form has written to the
                // store; 7 rows are expected.
                app.Call("UpdateMenus");
                Assert.Equal(7, app.Get<DataGridView>("dgvMenus").Rows.Count);
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportMenusFromATextFile()
        {
            using (LunchApp app = new LunchApp())
            {
                string file = Path.Combine(Path.GetTempPath(), "menus-" + Guid.NewGuid().ToString("N") + ".txt");
                // Each line holds a date, two times, a meal, a price and a supplier number; date
                // and price use the current culture's formats, so they must be read back under the
                // same culture.
                File.WriteAllLines(file, new[]
                {
                    new DateTime(2026, 12, 21).ToShortDateString() + ";11:00;14:00;Lentil stew;" + 4.80m + ";1",
                    new DateTime(2026, 12, 21).ToShortDateString() + ";22:00;02:00;Toast;" + 3.10m + ";1",
                    new DateTime(2026, 12, 21).ToShortDateString() + ";08:00;09:00;Porridge;" + 2.00m + ";1",
                    new DateTime(2026, 12, 21).ToShortDateString() + ";11:00;14:00;Falafel;" + 5.50m + ";2",
                });
                // ReadTXTFile is called by name with the path.
                app.Call("ReadTXTFile", file);
                Assert.Contains(DataStore.Data.Menus, m => m.LunchDesc == "Lentil stew" && m.Date == new DateTime(2026, 12, 21) && m.PlaceId == 1 && m.IntervalId == 1 && m.SupplierId == 1 && m.Price == 4.80m);
                // Toast runs from 22:00 past midnight to 02:00 and is expected at place 3 and
                // interval 3.
                Assert.Contains(DataStore.Data.Menus, m => m.LunchDesc == "Toast" && m.PlaceId == 3 && m.IntervalId == 3);
                // Porridge, from 08:00 to 09:00, is expected not to be imported.
                Assert.DoesNotContain(DataStore.Data.Menus, m => m.LunchDesc == "Porridge");
                // Falafel has the same times as Lentil stew and gets interval 1, but with supplier
                // 2 it goes to place 2.
                Assert.Contains(DataStore.Data.Menus, m => m.LunchDesc == "Falafel" && m.PlaceId == 2 && m.IntervalId == 1 && m.SupplierId == 2);
                // Here 8 grid rows are expected without a call to UpdateMenus.
                Assert.Equal(8, app.Get<DataGridView>("dgvMenus").Rows.Count);
                File.Delete(file);
            }
        }
    }
}
