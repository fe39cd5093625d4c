/*
 * Generates reports through the form's buttons in every file format and checks the written file.
 * It checks that the report's own person list wins over the change-list filter and that a missing
 * timetable only warns. The state and user filters are tested by calling
 * LunchUserReport.GenerateReport directly and reading its CSV output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Application.Reports.Lunch;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Lunch.Tests
{
    public class ReportsTests
    {
        /// <summary>A report for 14-15 Dec 2026, all locations and users, in each format the form offers, read back.</summary>
        [Theory]
        [InlineData("btnOrdersReport_Click", new[] { "14/12/2026", "Main canteen", "Lunch", "Menu 2: Vegetable risotto", "2.00", "2.00", "5.90", "17.70" })]
        [InlineData("btnUserLunchReport_Click", new[] { "Horvat Marko", "1002.00", "1.00", "0.00", "0.00", "0.00", "1.00", "5.90" })]
        [InlineData("btnLunchReportsByArrivals_Click", new[] { "14/12/2026", "11:30, 12:00", "Main canteen", "Lunch", "Menu 1: Chicken soup, roast chicken", "2.00" })]
        public void EachReportInEachFormat(string button, string[] expectedRow)
        {
            foreach (FileFormat format in Enum.GetValues(typeof(FileFormat)))
            {
                // A fresh app for each format starts from an unchanged data copy with an empty
                // Messages list.
                using (LunchApp app = new LunchApp())
                {
                    app.Get<DateTimePicker>("dtpDateFromReport").Value = new DateTime(2026, 12, 14);
                    app.Get<DateTimePicker>("dtpDateToReport").Value = new DateTime(2026, 12, 15);
                    // Relies on the combo's items being in the same order as the FileFormat
                    // values.
                    app.Get<ComboBox>("cbReportFormat").SelectedIndex = (int)format;
                    string[] files = ReportFiles.Written(() => app.Click(button));
                    Assert.Single(files);
                    // The enum names double as file extensions.
                    Assert.Equal("." + format, Path.GetExtension(files[0]));
                    if (format == FileFormat.pdf)
                        Assert.Equal(1, PdfReader.Open(files[0], PdfDocumentOpenMode.Import).PageCount);
                    else
                        Assert.Contains(ReportFiles.Read(files[0]), row => row.SequenceEqual(expectedRow));
                    // Opening the file goes to the desktop shell (stubs/shell/explorer.exe): no error.
                    Assert.Empty(app.Messages);
                    File.Delete(files[0]);
                }
            }
        }

        [Fact]
        public void AReportTakesThePeopleChosenInItsOwnListAfterTheChangesListIsFiltered()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Get<DateTimePicker>("dtpDateFromReport").Value = new DateTime(2026, 12, 14);
                app.Get<DateTimePicker>("dtpDateToReport").Value = new DateTime(2026, 12, 15);
                app.Get<ComboBox>("cbReportFormat").SelectedIndex = (int)FileFormat.csv;
                // The report list is narrowed to one person while the change list gets a different
                // filter. The report must still contain only that person.
                app.Get<ComboBox>("cbReportUsers").SelectedIndex = 1;
                ListBox list = app.Get<ListBox>("lbxReportUsers");
                list.ClearSelected();
                list.SetSelected(list.Items.IndexOf("Kovac Petra"), true);
                app.Get<ComboBox>("cbUserChange").SelectedIndex = 2;
                app.Get<TextBox>("tbxChangesFilterUsers").Text = "Night";
                string[] files = ReportFiles.Written(() => app.Click("btnUserLunchReport_Click"));
                // The first two rows are skipped before names are compared.
                Assert.Equal(new[] { "Kovac Petra" }, ReportFiles.Read(files.Single()).Skip(2).Select(r => r[0]));
                File.Delete(files[0]);
            }
        }

        [Fact]
        public void AReportWithoutAShiftForOnePlaceWarns()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Get<ComboBox>("cbReportLocation").SelectedItem = "Main canteen";
                // Choosing a single place without a timetable writes no file and opens one
                // warning.
                Assert.Empty(ReportFiles.Written(() => app.Click("btnOrdersReport_Click")));
                Assert.Equal(new[] { "Warning: Choose a timetable" }, app.Messages);
            }
        }

        private static List<string[]> UserReport(LunchUserSelectedMeal.LunchReportStatus status, LunchUserSelectedMeal.LunchUserReportUsers users, int who = 0, int[] ids = null, bool subdepartments = false)
        {
            // Only status, users, who, ids and subdepartments vary between the theories. The other
            // arguments are passed as they stand, and a null ids becomes an empty list.
            string path = new LunchUserReport().GenerateReport(new DateTime(2026, 12, 14), new DateTime(2026, 12, 15),
                new Dictionary<int, List<int>> { { 1, new List<int> { 1, 2 } }, { 2, new List<int> { 1, 2 } }, { 3, new List<int> { 3 } } },
                who, (ids ?? new int[0]).ToList(), subdepartments, -1, false, FileFormat.csv, status, true, users);
            List<string[]> rows = ReportFiles.Read(path);
            File.Delete(path);
            // The first two rows are skipped, as in the form test, so each row left starts with a
            // person's name.
            return rows.Skip(2).ToList();
        }

        [Theory]
        [InlineData(LunchUserSelectedMeal.LunchReportStatus.All, "Horvat Marko,Kovac Petra,Krajnc Luka,Novak Ana,Potocnik Jan,Zupan Maja")]
        [InlineData(LunchUserSelectedMeal.LunchReportStatus.Normal, "Krajnc Luka,Novak Ana,Potocnik Jan")]
        [InlineData(LunchUserSelectedMeal.LunchReportStatus.DidNotOrder, "Zupan Maja")]
        [InlineData(LunchUserSelectedMeal.LunchReportStatus.DidNotEat, "Kovac Petra")]
        [InlineData(LunchUserSelectedMeal.LunchReportStatus.Changed, "Horvat Marko")]
        public void TheStateFilterPicksTheLunches(LunchUserSelectedMeal.LunchReportStatus status, string names)
        {
            // The app is created only so a fresh data copy and the culture are in place; the
            // report itself is generated without the form.
            using (new LunchApp())
                Assert.Equal(names.Split(','), UserReport(status, LunchUserSelectedMeal.LunchUserReportUsers.All).Select(r => r[0]));
        }

        [Theory]
        [InlineData(LunchUserSelectedMeal.LunchUserReportUsers.Normal, 0, new int[0], false, "Horvat Marko,Kovac Petra,Novak Ana,Potocnik Jan,Zupan Maja")]
        [InlineData(LunchUserSelectedMeal.LunchUserReportUsers.Paying, 0, new int[0], false, "Krajnc Luka")]
        [InlineData(LunchUserSelectedMeal.LunchUserReportUsers.All, 1, new[] { 3, 5 }, false, "Kovac Petra,Zupan Maja")]
        [InlineData(LunchUserSelectedMeal.LunchUserReportUsers.All, 2, new[] { 1 }, false, "")]
        [InlineData(LunchUserSelectedMeal.LunchUserReportUsers.All, 2, new[] { 1 }, true, "Horvat Marko,Kovac Petra,Novak Ana,Potocnik Jan")]
        [InlineData(LunchUserSelectedMeal.LunchUserReportUsers.All, 3, new[] { 3 }, false, "Krajnc Luka,Zupan Maja")]
        public void TheUserFiltersPickThePeople(LunchUserSelectedMeal.LunchUserReportUsers users, int who, int[] ids, bool subdepartments, string names)
        {
            using (new LunchApp())
                Assert.Equal(names.Split(',').Where(n => n.Length > 0), UserReport(LunchUserSelectedMeal.LunchReportStatus.All, users, who, ids, subdepartments).Select(r => r[0]));
        }
    }
}
