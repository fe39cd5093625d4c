/*
 * Builds the orders table from the shared meal selection with no further filter. The detailed view
 * gives one row per meal, in date, place and interval order. The plain view groups meals by day,
 * place, interval and menu, taking the served menu when one is set. An optional summary block with
 * per-menu totals and a grand total follows, and WriteReport saves it all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Reports.Lunch
{
    /// <summary>
    /// Orders by day, place, interval and menu: how many were ordered and served, and the amount;
    /// the detailed view lists every person's lunch; the summary adds totals per menu.
    /// </summary>
    public class LunchOrdersReport : ReportBase
    {
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> placeIntervals, int usersSelection, List<int> ids,
            bool includeSubdepartments, int supplierId, bool detailedView, bool showLunchSummary, FileFormat fileFormat, bool returnFullPath,
            LunchUserSelectedMeal.LunchUserReportUsers reportUsers)
        {
            List<LunchUserSelectedMeal> meals = SelectMeals(dateFrom, dateTo, placeIntervals, usersSelection, ids, includeSubdepartments, supplierId, reportUsers);
            List<object[]> rows = new List<object[]>();
            string[] headers;
            if (detailedView)
            {
                headers = new[] { "Date", "Location", "Interval", "Personal id", "User", "Ordered", "Served", "State", "Price" };
                foreach (LunchUserSelectedMeal m in meals)
                {
                    rows.Add(new object[] { m.Date.ToShortDateString(), PlaceName(m.PlaceId), IntervalName(m.IntervalId), PersonalId(m.UserId), UserName(m.UserId),
                        MenuText(m.OrderedMenuId), MenuText(m.ActualMenuId), StateText(StateOf(m)), PriceOf(m) });
                }
            }
            else
            {
                headers = new[] { "Date", "Location", "Interval", "Menu", "Ordered", "Served", "Price", "Amount" };
                // Ordered as menu 3 and served as menu 5, a meal falls in the menu 5 row and still
                // counts under Ordered, since its OrderedMenuId is positive.
                foreach (var g in meals.GroupBy(m => new { m.Date.Date, m.PlaceId, m.IntervalId, MenuId = m.ActualMenuId > 0 ? m.ActualMenuId : m.OrderedMenuId }))
                {
                    LunchUserSelectedMeal first = g.First();
                    // Price is the first meal's price. Served counts VoteForMeal records. Amount
                    // adds each meal's own PriceOf, which is 0 for a meal with no menu found.
                    rows.Add(new object[] { g.Key.Date.ToShortDateString(), PlaceName(g.Key.PlaceId), IntervalName(g.Key.IntervalId), MenuText(g.Key.MenuId),
                        g.Count(m => m.OrderedMenuId > 0), g.Count(m => m.Status == LunchUserSelectedMeal.LunchStatus.VoteForMeal), PriceOf(first), g.Sum(m => PriceOf(m)) });
                }
            }

            if (showLunchSummary)
            {
                // The empty row becomes a blank line or an empty row in each output format,
                // setting the summary apart.
                rows.Add(new object[0]);
                rows.Add(new object[] { "Summary", "", "", "Menu", "Lunches", "", "Price", "Amount" });
                // Grouped by menu alone, across all days and places. Meals with neither menu set
                // fall together under key 0.
                foreach (var g in meals.GroupBy(m => m.ActualMenuId > 0 ? m.ActualMenuId : m.OrderedMenuId))
                {
                    rows.Add(new object[] { "", "", "", MenuText(g.Key), g.Count(), "", PriceOf(g.First()), g.Sum(m => PriceOf(m)) });
                }
                // The total counts every selected meal, including those with no menu.
                rows.Add(new object[] { "Total", "", "", "", meals.Count, "", "", meals.Sum(m => PriceOf(m)) });
            }

            string title = "Orders report " + dateFrom.ToShortDateString() + " - " + dateTo.ToShortDateString();
            return WriteReport("LunchOrders", title, headers, rows, fileFormat, returnFullPath);
        }
    }
}
