namespace Fentevo.Domain.Lunch
{
    /// <summary>An arrival time at a place for an interval, in minutes from midnight.</summary>
    public class LunchSchedule
    {
        public int PlaceId { get; set; }
        public int IntervalId { get; set; }
        public int Minutes { get; set; }

        public string toTimeString()
        {
            return (Minutes / 60).ToString("00") + ":" + (Minutes % 60).ToString("00");
        }
    }
}
