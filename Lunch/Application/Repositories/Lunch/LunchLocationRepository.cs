using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;

namespace Fentevo.Application.Repositories.Lunch
{
    public static class LunchLocationRepository
    {
        /// <summary>Every link of an interval to a timetable.</summary>
        public static List<TimetableInterval> GetLocationIntervals()
        {
            return DataStore.Data.TimetableIntervals.ToList();
        }

        /// <summary>The places served by this supplier; a supplier id below 0 gives every place.</summary>
        public static List<Place> GetLunchPlacesForSupplier(int supplierId)
        {
            return DataStore.Data.Places.Where(p => supplierId < 0 || p.SupplierId == supplierId).ToList();
        }

        /// <summary>Every link of a place to a timetable.</summary>
        public static List<LunchPlaceData> GetLunchLocationsData()
        {
            return DataStore.Data.PlaceTimetables.ToList();
        }

        public static List<Timetable> GetLunchTimetables()
        {
            return DataStore.Data.Timetables.ToList();
        }

        public static void AddPlaceTimetable(LunchPlaceData data)
        {
            DataStore.Data.PlaceTimetables.Add(data);
            DataStore.Save();
        }

        public static void RemovePlaceTimetable(int placeId, int timetableId)
        {
            DataStore.Data.PlaceTimetables.RemoveAll(pt => pt.PlaceId == placeId && pt.TimetableId == timetableId);
            DataStore.Save();
        }
    }
}
