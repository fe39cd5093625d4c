/*
 * Reads, adds and removes the arrival times kept in DataStore, and each change is written to the
 * file at once.
 */
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.Lunch;

namespace Fentevo.Application.Repositories.Lunch
{
    public static class LunchSchedulesRepository
    {
        public static List<LunchSchedule> GetAllSchedules()
        {
            return DataStore.Data.Schedules.OrderBy(s => s.PlaceId).ThenBy(s => s.IntervalId).ThenBy(s => s.Minutes).ToList();
        }

        public static void AddSchedule(LunchSchedule schedule)
        {
            // There is no duplicate check, so the same place, interval and time can be stored
            // twice; RemoveSchedule then removes every copy.
            DataStore.Data.Schedules.Add(schedule);
            DataStore.Save();
        }

        /// <summary>Removes the schedules with this one's place, interval and arrival.</summary>
        public static void RemoveSchedule(LunchSchedule schedule)
        {
            DataStore.Data.Schedules.RemoveAll(s => s.PlaceId == schedule.PlaceId && s.IntervalId == schedule.IntervalId && s.Minutes == schedule.Minutes);
            DataStore.Save();
        }
    }
}
