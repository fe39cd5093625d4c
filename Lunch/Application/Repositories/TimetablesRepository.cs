using System.Linq;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
    public static class TimetablesRepository
    {
        /// <summary>The interval with this id, or null when there is none.</summary>
        public static Interval GetInterval(int id)
        {
            return DataStore.Data.Intervals.FirstOrDefault(i => i.Id == id);
        }
    }
}
