/*
 * Shared code of the lunch reports. SelectMeals picks meal records for the form's dates, place and
 * interval pairs, people, supplier and kind of user. The lookup helpers turn ids into names, menu
 * texts, states and prices, giving an empty text or 0 when nothing is found. WriteReport saves a
 * title line, a header row and the rows to a timestamped file in one of five formats. Each report
 * calls SelectMeals, builds its rows with the helpers, then calls WriteReport once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// What the lunch reports share: choosing the meal records for the report form's inputs, and
    /// writing a table to the reports folder in each output format.
    /// </summary>
    public class ReportBase
    {
        /// <summary>How a lunch is priced when no served menu gives the price (settings priceOfMissedLunch, priceOfUnorderedLunch).</summary>
        public enum LunchPricingType
        {
            MenuBased,
            MinPrice,
            MinPriceReverse,
            MaxPrice,
            MaxPriceReverse,
            SpecialLunch
        }

        /// <summary>
        /// Under the user's personal documents folder; WriteReport creates it when missing.
        /// </summary>
        public static string ReportsFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fentevo", "Lunch reports"); }
        }

        static ReportBase()
        {
            // PDFsharp finds fonts through this global resolver. Creating any report instance runs
            // this static constructor first, so the resolver is set before a PDF is drawn.
            GlobalFontSettings.FontResolver = new ReportFontResolver();
        }

        /// <summary>
        /// The meal records from dateFrom to dateTo at the chosen places and intervals, of the
        /// chosen people (usersSelection 0 all, 1 user ids, 2 department ids, 3 user list ids),
        /// of this supplier (below 0: every supplier), and of normal or paying users.
        /// </summary>
        protected static List<LunchUserSelectedMeal> SelectMeals(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> placeIntervals,
            int usersSelection, List<int> ids, bool includeSubdepartments, int supplierId, LunchUserSelectedMeal.LunchUserReportUsers reportUsers)
        {
            // null means no person filter; this holds for usersSelection 0 and any value outside 1
            // to 3.
            HashSet<int> chosen = null;
            switch (usersSelection)
            {
                case 1:
                    chosen = new HashSet<int>(ids);
                    break;
                case 2:
                    // Starts with the chosen departments themselves; subdepartments join only when
                    // asked for.
                    HashSet<int> departments = new HashSet<int>(ids);
                    if (includeSubdepartments)
                    {
                        foreach (int id in ids)
                        {
                            // An id that gives no department is skipped.
                            Department department = DepartmentsRepository.Get(id, true);
                            if (department != null)
                                departments.UnionWith(DepartmentsRepository.GetAllSubDepartments(department).Select(d => d.Id));
                        }
                    }
                    // Users match on their own department id. For example, department 4 with
                    // subdepartment 7 picks the users of 4 and of 7.
                    chosen = new HashSet<int>(UsersRepository.GetAllUsers().Where(u => departments.Contains(u.DepartmentId)).Select(u => u.Id));
                    break;
                case 3:
                    // Users of any chosen list; the set keeps a user in two lists only once.
                    chosen = new HashSet<int>(UserListsRepository.GetAll().Where(m => ids.Contains(m.UserListId)).Select(m => m.UserId));
                    break;
            }

            // A place missing from placeIntervals drops all of its meals, as does an interval
            // missing from its place's list. The result is sorted by date, place id and interval
            // id, which becomes the row order of the detailed orders view.
            return LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                .Where(m => placeIntervals.ContainsKey(m.PlaceId) && placeIntervals[m.PlaceId].Contains(m.IntervalId))
                .Where(m => chosen == null || chosen.Contains(m.UserId))
                .Where(m => supplierId < 0 || SupplierOf(m) == supplierId)
                .Where(m => IsReportedUser(UsersRepository.GetUserIfSet(m.UserId), reportUsers))
                .OrderBy(m => m.Date).ThenBy(m => m.PlaceId).ThenBy(m => m.IntervalId).ToList();
        }

        /// <summary>The supplier of the meal's menu (served, else ordered), else the supplier of its place.</summary>
        protected static int SupplierOf(LunchUserSelectedMeal meal)
        {
            // The menu's supplier wins; the place decides only when no menu is found.
            LunchMenu menu = MenuOf(meal);
            if (menu != null)
                return menu.SupplierId;
            Place place = LunchLocationRepository.GetLunchPlacesForSupplier(-1).FirstOrDefault(p => p.Id == meal.PlaceId);
            // A place that is not found gives supplier 0, so such a meal matches only a supplierId
            // of 0.
            return place == null ? 0 : place.SupplierId;
        }

        protected static bool IsReportedUser(User user, LunchUserSelectedMeal.LunchUserReportUsers reportUsers)
        {
            switch (reportUsers)
            {
                case LunchUserSelectedMeal.LunchUserReportUsers.Normal:
                    // With Normal or Paying, a meal whose user is not found is dropped. Any other
                    // value keeps every meal, even one with no user.
                    return user != null && !user.PaysForLunch;
                case LunchUserSelectedMeal.LunchUserReportUsers.Paying:
                    return user != null && user.PaysForLunch;
                default:
                    return true;
            }
        }

        /// <summary>
        /// DidNotEat: ordered for a day that passed without a lunch; DidNotOrder: served without an
        /// order; Changed: served another menu than ordered; Normal: the rest.
        /// </summary>
        public static LunchUserSelectedMeal.LunchReportStatus StateOf(LunchUserSelectedMeal meal)
        {
            // Order matters: MissedMeal wins over every other check, and DidNotOrder is tested
            // before Changed, so a served meal with no order is never reported as Changed.
            if (meal.Status == LunchUserSelectedMeal.LunchStatus.MissedMeal)
                return LunchUserSelectedMeal.LunchReportStatus.DidNotEat;
            if (meal.Status == LunchUserSelectedMeal.LunchStatus.VoteForMeal && meal.OrderedMenuId == 0)
                return LunchUserSelectedMeal.LunchReportStatus.DidNotOrder;
            // Ordered 3 and served 5 gives Changed. Ordered 3 with ActualMenuId 0 stays Normal, as
            // does a meal with any status other than MissedMeal or VoteForMeal.
            if (meal.Status == LunchUserSelectedMeal.LunchStatus.VoteForMeal && meal.ActualMenuId > 0 && meal.ActualMenuId != meal.OrderedMenuId)
                return LunchUserSelectedMeal.LunchReportStatus.Changed;
            return LunchUserSelectedMeal.LunchReportStatus.Normal;
        }

        /// <summary>The menu served, else the menu ordered, else null.</summary>
        protected static LunchMenu MenuOf(LunchUserSelectedMeal meal)
        {
            // When both ids are 0, menu 0 is looked up.
            return LunchMenuRepository.GetLunchMenu(meal.ActualMenuId > 0 ? meal.ActualMenuId : meal.OrderedMenuId);
        }

        protected static string MenuText(int menuId)
        {
            LunchMenu menu = LunchMenuRepository.GetLunchMenu(menuId);
            if (menu == null)
                return "";
            // A menu titled Fish with the description soup and fish gives "Fish: soup and fish";
            // without a title, only the description is shown.
            return string.IsNullOrEmpty(menu.Title) ? menu.LunchDesc : menu.Title + ": " + menu.LunchDesc;
        }

        protected static decimal PriceOf(LunchUserSelectedMeal meal)
        {
            LunchMenu menu = MenuOf(meal);
            // A meal with no menu found costs 0, so it adds nothing to any amount.
            return menu == null ? 0 : menu.Price;
        }

        protected static string PlaceName(int id)
        {
            // An unknown id gives an empty name, as in the interval, user and personal id helpers.
            Place place = LunchLocationRepository.GetLunchPlacesForSupplier(-1).FirstOrDefault(p => p.Id == id);
            return place == null ? "" : place.Name;
        }

        protected static string IntervalName(int id)
        {
            Interval interval = TimetablesRepository.GetInterval(id);
            return interval == null ? "" : interval.Name;
        }

        protected static string UserName(int id)
        {
            User user = UsersRepository.GetUserIfSet(id);
            return user == null ? "" : user.LastAndFirstName;
        }

        protected static string PersonalId(int id)
        {
            User user = UsersRepository.GetUserIfSet(id);
            return user == null ? "" : user.PersonalId;
        }

        protected static string StateText(LunchUserSelectedMeal.LunchReportStatus state)
        {
            switch (state)
            {
                case LunchUserSelectedMeal.LunchReportStatus.DidNotOrder: return "Did not order";
                case LunchUserSelectedMeal.LunchReportStatus.DidNotEat: return "Did not eat";
                case LunchUserSelectedMeal.LunchReportStatus.Changed: return "Changed";
                // Normal is also the text for any state not listed, such as All.
                default: return "Normal";
            }
        }

        /// <summary>
        /// Writes the table (cells are text, int or decimal) to the reports folder as
        /// name_time.format and returns the file name, or the full path when returnFullPath is set.
        /// </summary>
        protected static string WriteReport(string name, string title, string[] headers, List<object[]> rows, FileFormat format, bool returnFullPath)
        {
            // The folder is created first. A millisecond timestamp keeps reports of the same name
            // apart, e.g. LunchOrders_<yyyyMMdd_HHmmss_fff>.xlsx, where the format enum's name
            // gives the extension.
            Directory.CreateDirectory(ReportsFolder);
            string fileName = name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + "." + format;
            string path = Path.Combine(ReportsFolder, fileName);
            switch (format)
            {
                case FileFormat.pdf:
                    WritePdf(path, title, headers, rows);
                    break;
                case FileFormat.xls:
                    WriteWorkbook(path, new HSSFWorkbook(), title, headers, rows);
                    break;
                case FileFormat.xlsx:
                    WriteWorkbook(path, new XSSFWorkbook(), title, headers, rows);
                    break;
                case FileFormat.csv:
                    WriteCsv(path, title, headers, rows);
                    break;
                case FileFormat.ods:
                    WriteOds(path, title, headers, rows);
                    break;
                default:
                    // A value outside the five formats throws here, after the folder exists but
                    // before any file is written.
                    throw new ArgumentOutOfRangeException("format");
            }
            return returnFullPath ? path : fileName;
        }

        private static string Text(object cell)
        {
            // Decimals always get two places in the current culture, so 12.5 becomes 12.50 or
            // 12,50. Other cells go through Convert.ToString, which makes null an empty string.
            if (cell is decimal)
                return ((decimal)cell).ToString("0.00", CultureInfo.CurrentCulture);
            return Convert.ToString(cell, CultureInfo.CurrentCulture);
        }

        private static void WriteCsv(string path, string title, string[] headers, List<object[]> rows)
        {
            // UTF8Encoding(true) writes a byte order mark so spreadsheet programs detect UTF-8; an
            // existing file is overwritten.
            using (StreamWriter writer = new StreamWriter(path, false, new UTF8Encoding(true)))
            {
                // The title is a one-cell line above the header line.
                writer.WriteLine(CsvLine(new object[] { title }));
                writer.WriteLine(CsvLine(headers));
                foreach (object[] row in rows)
                    writer.WriteLine(CsvLine(row));
            }
        }

        private static string CsvLine(object[] cells)
        {
            // Cells are separated by semicolons, so a comma decimal such as 12,50 needs no quotes.
            // A cell containing a semicolon, quote or line break is quoted with its quotes
            // doubled, e.g. a"b becomes "a""b".
            return string.Join(";", cells.Select(c =>
            {
                string text = Text(c);
                return text.IndexOfAny(new[] { ';', '"', '\n', '\r' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
            }));
        }

        private static void WriteWorkbook(string path, IWorkbook workbook, string title, string[] headers, List<object[]> rows)
        {
            // Row 0 holds the title, row 1 the headers, and data starts at row 2. The same code
            // serves the binary xls workbook and the xlsx one.
            ISheet sheet = workbook.CreateSheet("Report");
            sheet.CreateRow(0).CreateCell(0).SetCellValue(title);
            IRow headerRow = sheet.CreateRow(1);
            for (int i = 0; i < headers.Length; i++)
                headerRow.CreateCell(i).SetCellValue(headers[i]);
            for (int r = 0; r < rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 2);
                for (int i = 0; i < rows[r].Length; i++)
                {
                    ICell cell = row.CreateCell(i);
                    object value = rows[r][i];
                    // Decimals become doubles and ints stay numeric so the spreadsheet can sum
                    // them. Every other cell, dates already turned into text included, is written
                    // as a string.
                    if (value is decimal)
                        cell.SetCellValue((double)(decimal)value);
                    else if (value is int)
                        cell.SetCellValue((int)value);
                    else
                        cell.SetCellValue(Text(value));
                }
            }
            using (FileStream stream = File.Create(path))
            {
                workbook.Write(stream);
            }
        }

        /// <summary>An OpenDocument spreadsheet: a zip holding the mimetype, the manifest and content.xml.</summary>
        private static void WriteOds(string path, string title, string[] headers, List<object[]> rows)
        {
            const string office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
            const string table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
            const string text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
            using (FileStream stream = File.Create(path))
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                // The mimetype entry goes first and uncompressed, as OpenDocument readers expect.
                // These writers add no byte order mark.
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("mimetype", CompressionLevel.NoCompression).Open(), new UTF8Encoding(false)))
                    writer.Write("application/vnd.oasis.opendocument.spreadsheet");

                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("META-INF/manifest.xml").Open(), new UTF8Encoding(false)))
                    writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                        + "<manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">\n"
                        + " <manifest:file-entry manifest:full-path=\"/\" manifest:version=\"1.2\" manifest:media-type=\"application/vnd.oasis.opendocument.spreadsheet\"/>\n"
                        + " <manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/>\n"
                        + "</manifest:manifest>\n");

                // content.xml holds one table named Report, and the title and headers are placed
                // before the data as its first two rows.
                using (XmlWriter xml = XmlWriter.Create(zip.CreateEntry("content.xml").Open(), new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    xml.WriteStartElement("office", "document-content", office);
                    // Declares the table and text prefixes once on the root element for all child
                    // elements.
                    xml.WriteAttributeString("xmlns", "table", null, table);
                    xml.WriteAttributeString("xmlns", "text", null, text);
                    xml.WriteAttributeString("version", office, "1.2");
                    xml.WriteStartElement("body", office);
                    xml.WriteStartElement("spreadsheet", office);
                    xml.WriteStartElement("table", table);
                    xml.WriteAttributeString("name", table, "Report");
                    List<object[]> all = new List<object[]> { new object[] { title }, headers };
                    all.AddRange(rows);
                    foreach (object[] row in all)
                    {
                        xml.WriteStartElement("table-row", table);
                        foreach (object value in row)
                        {
                            xml.WriteStartElement("table-cell", table);
                            // Numbers carry an invariant office:value, so they stay numeric in any
                            // locale, while the shown paragraph uses Text: 12.5 is stored as 12.5
                            // and shown as 12.50 or 12,50.
                            if (value is decimal || value is int)
                            {
                                xml.WriteAttributeString("value-type", office, "float");
                                xml.WriteAttributeString("value", office, Convert.ToString(value, CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                xml.WriteAttributeString("value-type", office, "string");
                            }
                            xml.WriteElementString("p", text, Text(value));
                            xml.WriteEndElement();
                        }
                        xml.WriteEndElement();
                    }
                    // Closes table, spreadsheet, body and document-content in that order.
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                }
            }
        }

        /// <summary>A landscape A4 table: the title, the header row and the rows, on as many pages as needed.</summary>
        private static void WritePdf(string path, string title, string[] headers, List<object[]> rows)
        {
            // Sizes are in points: a half-inch margin and 12-point rows.
            const double margin = 36, lineHeight = 12;
            // The family name is arbitrary, since ReportFontResolver maps every family to Segoe
            // WP, bold or regular.
            XFont font = new XFont("Report", 8);
            XFont bold = new XFont("Report", 8, XFontStyleEx.Bold);
            XFont titleFont = new XFont("Report", 12, XFontStyleEx.Bold);

            using (PdfDocument document = new PdfDocument())
            {
                document.Info.Title = title;
                PdfPage page = null;
                XGraphics graphics = null;
                double y = 0;
                double[] x = null;

                // A null first row opens the first page and draws its title and headers even when
                // there are no rows.
                foreach (object[] row in new List<object[]> { null }.Concat(rows))
                {
                    // A new page starts once y passes the bottom margin. Landscape A4 is about 595
                    // points high, so rows run from y 72 up to 552, giving 41 rows a page.
                    if (page == null || y > page.Height.Point - margin)
                    {
                        if (graphics != null)
                            graphics.Dispose();
                        page = document.AddPage();
                        page.Size = PdfSharp.PageSize.A4;
                        page.Orientation = PdfSharp.PageOrientation.Landscape;
                        graphics = XGraphics.FromPdfPage(page);
                        // Columns are measured once, on the first page, and reused so they line up
                        // on every page.
                        if (x == null)
                            x = ColumnStarts(graphics, font, bold, headers, rows, margin, page.Width.Point - 2 * margin);
                        y = margin;
                        graphics.DrawString(title, titleFont, XBrushes.Black, margin, y);
                        y += 2 * lineHeight;
                        for (int i = 0; i < headers.Length; i++)
                            graphics.DrawString(headers[i], bold, XBrushes.Black, x[i], y);
                        y += lineHeight;
                    }
                    if (row == null)
                        continue;
                    // Cells past the header count are not drawn, and an empty separator row only
                    // moves y down.
                    for (int i = 0; i < row.Length && i < x.Length; i++)
                        graphics.DrawString(Text(row[i]), font, XBrushes.Black, x[i], y);
                    y += lineHeight;
                }
                // graphics is set here because the null first row always opens a page; the last
                // page's graphics is disposed before saving.
                graphics.Dispose();
                document.Save(path);
            }
        }

        /// <summary>Left edges of the columns: each as wide as its widest text, scaled down to fit the width.</summary>
        private static double[] ColumnStarts(XGraphics graphics, XFont font, XFont bold, string[] headers, List<object[]> rows, double left, double width)
        {
            double[] widths = new double[headers.Length];
            for (int i = 0; i < headers.Length; i++)
            {
                // Each width starts at the bold header plus 8 points and grows to the widest cell.
                // Rows shorter than the header skip the column.
                widths[i] = graphics.MeasureString(headers[i], bold).Width + 8;
                foreach (object[] row in rows.Where(r => i < r.Length))
                    widths[i] = Math.Max(widths[i], graphics.MeasureString(Text(row[i]), font).Width + 8);
            }
            // Columns only shrink: natural widths of 1000 points against 770 usable (842 minus two
            // 36-point margins) give scale 0.77, while 600 points keeps scale 1.
            double scale = Math.Min(1, width / widths.Sum());
            double[] starts = new double[headers.Length];
            for (int i = 0; i < headers.Length; i++)
                starts[i] = i == 0 ? left : starts[i - 1] + widths[i - 1] * scale;
            return starts;
        }

        /// <summary>The report font: the Segoe WP faces that the PDF library ships, so no system font is needed.</summary>
        private class ReportFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // Every family resolves to one of two faces; isItalic is not used.
                return new FontResolverInfo(isBold ? "SegoeWP-Bold" : "SegoeWP");
            }

            public byte[] GetFont(string faceName)
            {
                // Any face name other than SegoeWP-Bold gets the regular face data.
                return faceName == "SegoeWP-Bold" ? PdfSharp.WPFonts.FontDataHelper.SegoeWPBold : PdfSharp.WPFonts.FontDataHelper.SegoeWP;
            }
        }
    }
}
