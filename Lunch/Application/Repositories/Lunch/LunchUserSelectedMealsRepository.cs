using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.Lunch;

namespace Fentevo.Application.Repositories.Lunch
{
    public static class LunchUserSelectedMealsRepository
    {
        /// <summary>The meal records from the day of dateFrom to the day of dateTo, both included.</summary>
        public static List<LunchUserSelectedMeal> GetAll(DateTime dateFrom, DateTime dateTo)
        {
            return DataStore.Data.Meals.Where(m => m.Date.Date >= dateFrom.Date && m.Date.Date <= dateTo.Date).ToList();
        }
    }
}
