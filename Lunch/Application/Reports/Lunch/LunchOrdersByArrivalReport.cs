/*
 * Builds the by-arrival table. It narrows the shared meal selection to records with an ordered
 * menu and groups them per day, place and interval. Each group is paired with the arrival
 * schedules of its place and interval. Groups sort by day, then by earliest arrival, and give one
 * row per ordered menu, or one per person in the detailed view. WriteReport saves the table and
 * its file name or path is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Reports.Lunch
{
    /// <summary>
    /// Ordered lunches by day in the order of the arrival schedules of their place and interval,
    /// counted per menu; the detailed view lists the people.
    /// </summary>
    public class LunchOrdersByArrivalReport : ReportBase
    {
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> placeIntervals, int usersSelection, List<int> ids,
            bool includeSubdepartments, int supplierId, bool detailedView, FileFormat fileFormat, bool returnFullPath,
            LunchUserSelectedMeal.LunchUserReportUsers reportUsers)
        {
            // All schedules are read once and matched to each group below.
            List<LunchSchedule> schedules = LunchSchedulesRepository.GetAllSchedules();
            // Only a positive OrderedMenuId counts, so lunches served without an order are left
            // out.
            List<LunchUserSelectedMeal> orders = SelectMeals(dateFrom, dateTo, placeIntervals, usersSelection, ids, includeSubdepartments, supplierId, reportUsers)
                .Where(m => m.OrderedMenuId > 0).ToList();
            List<object[]> rows = new List<object[]>();
            string[] headers = detailedView
                ? new[] { "Date", "Arrival", "Location", "Interval", "Menu", "Personal id", "User" }
                : new[] { "Date", "Arrival", "Location", "Interval", "Menu", "Orders" };

            // A group with no schedule for its place and interval sorts last in its day through
            // int.MaxValue. For example, groups first arriving at minute 690 and 750 come before
            // one with no schedule.
            var groups = orders.GroupBy(m => new { m.Date.Date, m.PlaceId, m.IntervalId })
                .Select(g => new { g.Key, Group = g, Arrivals = schedules.Where(s => s.PlaceId == g.Key.PlaceId && s.IntervalId == g.Key.IntervalId).OrderBy(s => s.Minutes).ToList() })
                .OrderBy(g => g.Key.Date).ThenBy(g => g.Arrivals.Count > 0 ? g.Arrivals[0].Minutes : int.MaxValue);
            foreach (var g in groups)
            {
                // Every schedule time of the group is listed, in minute order, so this cell can
                // hold several times or be empty.
                string arrival = string.Join(", ", g.Arrivals.Select(s => s.toTimeString()));
                foreach (IGrouping<int, LunchUserSelectedMeal> menu in g.Group.GroupBy(m => m.OrderedMenuId))
                {
                    if (detailedView)
                    {
                        // People are listed by last and first name within each menu.
                        foreach (LunchUserSelectedMeal m in menu.OrderBy(m => UserName(m.UserId)))
                            rows.Add(new object[] { g.Key.Date.ToShortDateString(), arrival, PlaceName(g.Key.PlaceId), IntervalName(g.Key.IntervalId), MenuText(menu.Key), PersonalId(m.UserId), UserName(m.UserId) });
                    }
                    else
                    {
                        // The count of meals in this group that ordered this menu.
                        rows.Add(new object[] { g.Key.Date.ToShortDateString(), arrival, PlaceName(g.Key.PlaceId), IntervalName(g.Key.IntervalId), MenuText(menu.Key), menu.Count() });
                    }
                }
            }

            string title = "Orders report by arrivals " + dateFrom.ToShortDateString() + " - " + dateTo.ToShortDateString();
            return WriteReport("LunchOrdersByArrival", title, headers, rows, fileFormat, returnFullPath);
        }
    }
}
