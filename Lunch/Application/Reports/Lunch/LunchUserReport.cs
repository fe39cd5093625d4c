/*
 * Builds the per-person table. The shared selection is filtered to one report state unless All is
 * asked for, then sorted by user name and date. The detailed view lists each meal with both menus,
 * its state and its price. The plain view gives one row per user. StateOf puts each meal in
 * exactly one of four states, so the four state columns add up to Lunches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Reports.Lunch
{
    /// <summary>
    /// Lunches per person in one state or all: counts by state and the amount; the detailed view
    /// lists each lunch.
    /// </summary>
    public class LunchUserReport : ReportBase
    {
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> placeIntervals, int usersSelection, List<int> ids,
            bool includeSubdepartments, int supplierId, bool detailedView, FileFormat fileFormat, LunchUserSelectedMeal.LunchReportStatus status,
            bool returnFullPath, LunchUserSelectedMeal.LunchUserReportUsers reportUsers)
        {
            // All keeps every meal; any other status keeps only meals whose StateOf equals it,
            // e.g. DidNotEat keeps MissedMeal records.
            List<LunchUserSelectedMeal> meals = SelectMeals(dateFrom, dateTo, placeIntervals, usersSelection, ids, includeSubdepartments, supplierId, reportUsers)
                .Where(m => status == LunchUserSelectedMeal.LunchReportStatus.All || StateOf(m) == status)
                .OrderBy(m => UserName(m.UserId)).ThenBy(m => m.Date).ToList();
            List<object[]> rows = new List<object[]>();
            string[] headers;
            if (detailedView)
            {
                headers = new[] { "User", "Personal id", "Date", "Location", "Interval", "Ordered", "Served", "State", "Price" };
                foreach (LunchUserSelectedMeal m in meals)
                {
                    rows.Add(new object[] { UserName(m.UserId), PersonalId(m.UserId), m.Date.ToShortDateString(), PlaceName(m.PlaceId), IntervalName(m.IntervalId),
                        MenuText(m.OrderedMenuId), MenuText(m.ActualMenuId), StateText(StateOf(m)), PriceOf(m) });
                }
            }
            else
            {
                headers = new[] { "User", "Personal id", "Lunches", "Normal", "Did not order", "Did not eat", "Changed", "Amount" };
                // Groups come out in the order their users first appear, which is the name order
                // set above.
                foreach (IGrouping<int, LunchUserSelectedMeal> g in meals.GroupBy(m => m.UserId))
                {
                    rows.Add(new object[] { UserName(g.Key), PersonalId(g.Key), g.Count(),
                        g.Count(m => StateOf(m) == LunchUserSelectedMeal.LunchReportStatus.Normal),
                        g.Count(m => StateOf(m) == LunchUserSelectedMeal.LunchReportStatus.DidNotOrder),
                        g.Count(m => StateOf(m) == LunchUserSelectedMeal.LunchReportStatus.DidNotEat),
                        g.Count(m => StateOf(m) == LunchUserSelectedMeal.LunchReportStatus.Changed),
                        g.Sum(m => PriceOf(m)) });
                }
            }

            string title = "Report by users " + dateFrom.ToShortDateString() + " - " + dateTo.ToShortDateString();
            return WriteReport("LunchUsers", title, headers, rows, fileFormat, returnFullPath);
        }
    }
}
