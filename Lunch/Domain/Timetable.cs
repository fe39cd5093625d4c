namespace Fentevo.Domain
{
    public class Timetable
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A time span of a day; StartMin and StopMin are minutes from midnight.</summary>
    public class Interval
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int StartMin { get; set; }
        public int StopMin { get; set; }
    }

    /// <summary>Links an interval to a timetable.</summary>
    public class TimetableInterval
    {
        public int TimetableId { get; set; }
        public int IntervalId { get; set; }
    }
}
