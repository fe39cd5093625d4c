using System;

namespace Fentevo.Domain.Lunch
{
    /// <summary>
    /// One person's lunch at a place and interval on a day: the menu ordered and the menu
    /// actually served (0 = none).
    /// </summary>
    public class LunchUserSelectedMeal
    {
        public enum LunchUserType { User, Guest }

        /// <summary>Ordered: ordered, not served yet; VoteForMeal: served; MissedMeal: ordered for a past day, not served.</summary>
        public enum LunchStatus { Ordered, VoteForMeal, MissedMeal }

        /// <summary>State filter of the reports, in the order of the form's state box.</summary>
        public enum LunchReportStatus { All, Normal, DidNotOrder, DidNotEat, Changed }

        /// <summary>User filter of the reports, in the order of the form's users filter box.</summary>
        public enum LunchUserReportUsers { All, Normal, Paying }

        public int UserId { get; set; }
        public DateTime Date { get; set; }
        public int PlaceId { get; set; }
        public int IntervalId { get; set; }
        public int OrderedMenuId { get; set; }
        public int ActualMenuId { get; set; }
        public LunchUserType UserType { get; set; }
        public LunchStatus Status { get; set; }
    }
}
