/*
 * Checks two things in a LunchApp: the export of lunch costs and the lunch pricing rules. One test
 * runs the export handler for 14–15 Dec 2026 and reads back the single semicolon-separated file it
 * writes. The other calls GetLunchPrice directly with three menus and one meal under each pricing
 * rule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Fentevo.Application.Reports;
using Fentevo.Application.Repositories;
using Fentevo.Domain.Lunch;
using Xunit;
using Pricing = Fentevo.Application.Reports.ReportBase.LunchPricingType;

namespace Lunch.Tests
{
    public class ExportTests
    {
        [Fact]
        public void TheExportWritesEachUsersLunchCost()
        {
            using (LunchApp app = new LunchApp())
            {
                app.Get<DateTimePicker>("dtpExportFromDate").Value = new DateTime(2026, 12, 14);
                app.Get<DateTimePicker>("dtpExportToDate").Value = new DateTime(2026, 12, 15);
                // ReportFiles.Written collects the files written while the click runs; exactly one
                // is expected.
                string[] files = ReportFiles.Written(() => app.Click("btnMakeExport_Click"));
                Assert.Single(files);
                // Krajnc Luka pays for his lunch; Kovac Petra missed hers (menu based: no served menu, 0).
                Assert.Equal(new[] { "1001;Novak Ana;6.50", "1002;Horvat Marko;5.90", "1003;Kovac Petra;0.00", "1005;Zupan Maja;5.90", "1006;Potocnik Jan;0.00", "" }, File.ReadAllLines(files[0]));
                Assert.Empty(app.Messages);
                File.Delete(files[0]);
            }
        }

        /// <summary>The price of a missed or unordered lunch under each pricing rule, among menus 1 (5.00), 2 (8.00), 3 (6.00).</summary>
        [Theory]
        [InlineData(Pricing.MenuBased, 2, 3, "8")]
        [InlineData(Pricing.MinPrice, 2, 3, "5")]
        [InlineData(Pricing.MinPriceReverse, 2, 3, "6")]
        [InlineData(Pricing.MaxPrice, 2, 3, "5")]
        [InlineData(Pricing.MaxPriceReverse, 2, 3, "8")]
        [InlineData(Pricing.SpecialLunch, 0, 3, "3")]
        [InlineData(Pricing.SpecialLunch, 2, 0, "2")]
        [InlineData(Pricing.SpecialLunch, 2, 3, "0")]
        public void PricingRules(Pricing pricing, int actual, int ordered, string price)
        {
            using (LunchApp app = new LunchApp())
            {
                // These settings feed the special-lunch rule: with no actual menu (0) the price is
                // the missed value 3, with no ordered menu (0) the unordered value 2, and with
                // both set it is 0.
                DataStore.Data.Settings.Add(new Setting { Key = "valueOfMissedSpecialLunch", Value = "3" });
                DataStore.Data.Settings.Add(new Setting { Key = "valueOfUnorderedSpecialLunch", Value = "2" });
                DateTime day = new DateTime(2026, 12, 1);
                List<LunchMenu> menus = new List<LunchMenu>
                {
                    new LunchMenu { Id = 1, Date = day, Price = 5 }, new LunchMenu { Id = 2, Date = day, Price = 8 }, new LunchMenu { Id = 3, Date = day, Price = 6 }
                };
                LunchUserSelectedMeal meal = new LunchUserSelectedMeal { Date = day, ActualMenuId = actual, OrderedMenuId = ordered };
                // GetLunchPrice is called by name and its result unboxed as decimal; for example,
                // MenuBased with actual menu 2 expects menu 2's price 8, and MinPrice expects the
                // cheapest, 5.
                Assert.Equal(decimal.Parse(price), (decimal)app.Call("GetLunchPrice", menus, meal, pricing));
            }
        }
    }
}
