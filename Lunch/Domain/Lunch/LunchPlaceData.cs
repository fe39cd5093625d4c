namespace Fentevo.Domain.Lunch
{
    /// <summary>Links a lunch place to the timetable whose intervals it serves.</summary>
    public class LunchPlaceData
    {
        public int PlaceId { get; set; }
        public int TimetableId { get; set; }
    }

    public class LunchSupplier
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
