/*
 * Finds the report files an action writes and reads any of them back as rows of cell text. CSV,
 * Excel and OpenDocument files are each parsed their own way. Every cell then goes through one
 * normaliser, so expected rows can be written once for all formats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Fentevo.Application.Reports;
using NPOI.SS.UserModel;

namespace Lunch.Tests
{
    /// <summary>Reads a report file back as rows of text, whatever its format; every number (also a personal id) as 0.00.</summary>
    public static class ReportFiles
    {
        public static string[] Written(Action action)
        {
            // Creating the folder first keeps GetFiles from throwing before the first report
            // exists.
            Directory.CreateDirectory(ReportBase.ReportsFolder);
            string[] before = Directory.GetFiles(ReportBase.ReportsFolder);
            action();
            // Only new names count, so a report written over an existing file is not returned.
            return Directory.GetFiles(ReportBase.ReportsFolder).Except(before).ToArray();
        }

        public static List<string[]> Read(string path)
        {
            List<string[]> rows = new List<string[]>();
            switch (Path.GetExtension(path))
            {
                case ".csv":
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        rows.Add(line.Split(';').Select(c => c.Trim('"')).ToArray());
                    break;
                case ".xls":
                case ".xlsx":
                    using (FileStream stream = File.OpenRead(path))
                    {
                        ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
                        for (int r = 0; r <= sheet.LastRowNum; r++)
                        {
                            IRow row = sheet.GetRow(r);
                            // A missing row becomes an empty array so later rows keep their
                            // positions. Numeric cells are formatted in the current culture, the
                            // same culture Normal parses with.
                            rows.Add(row == null ? new string[0] : row.Cells.Select(c => c.CellType == CellType.Numeric
                                ? c.NumericCellValue.ToString(CultureInfo.CurrentCulture) : c.StringCellValue).ToArray());
                        }
                    }
                    break;
                case ".ods":
                    using (ZipArchive zip = ZipFile.OpenRead(path))
                    {
                        XNamespace table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
                        XDocument content = XDocument.Load(zip.GetEntry("content.xml").Open());
                        foreach (XElement row in content.Descendants(table + "table-row"))
                            rows.Add(row.Elements(table + "table-cell").Select(c => c.Value).ToArray());
                    }
                    break;
                default:
                    // Any other extension throws, naming the file.
                    throw new NotSupportedException(path);
            }
            return rows.Select(r => r.Select(Normal).ToArray()).ToList();
        }

        private static string Normal(string cell)
        {
            decimal number;
            // A cell must end in a digit and contain no '/' or ':', so dates like "14/12/2026" and
            // times like "11:30, 12:00" stay as text. "1002" becomes "1002.00", "17,70" under
            // sl-SI becomes "17.70", and "Menu 3" fails to parse and stays.
            if (cell.Length > 0 && char.IsDigit(cell[cell.Length - 1]) && !cell.Contains("/") && !cell.Contains(":")
                && decimal.TryParse(cell, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
                return number.ToString("0.00", CultureInfo.InvariantCulture);
            return cell;
        }
    }
}
