/*
 * One supplier's menu for a place and interval on a date, with its price and texts;
 * LunchMenuRepository assigns Id.
 */
using System;

namespace Fentevo.Domain.Lunch
{
    public class LunchMenu
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public int SupplierId { get; set; }
        public int PlaceId { get; set; }
        public int IntervalId { get; set; }
        public decimal Price { get; set; }
        public string Title { get; set; }
        public string LunchDesc { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
    }
}
