using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Xunit;
using Status = Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchStatus;

namespace Lunch.Tests
{
    /// <summary>How an order or a served lunch changes a person's meal record.</summary>
    public class LunchChangesRulesTests
    {
        [Theory]
        [InlineData(1, new[] { 1 }, Status.Ordered, 7, 0)]        // order for a coming day
        [InlineData(-1, new[] { 1 }, Status.MissedMeal, 7, 0)]    // order for a day that passed uneaten
        [InlineData(1, new[] { 2 }, Status.VoteForMeal, 0, 7)]    // served without an order
        [InlineData(1, new[] { 1, 2 }, Status.VoteForMeal, 7, 7)] // ordered, then served
        [InlineData(1, new[] { 2, 1 }, Status.VoteForMeal, 7, 7)] // an order after serving keeps it served
        public void OrderAndServe(int days, int[] kinds, Status status, int ordered, int actual)
        {
            using (LunchApp app = new LunchApp())
            {
                DateTime day = DateTime.Today.AddDays(days);
                foreach (int kind in kinds)
                    LunchChangesRepository.ChangeUserLunch(day, new Place { Id = 2 }, new Interval { Id = 2 }, 0, new List<int> { 4 }, 7, kind);
                LunchUserSelectedMeal meal = DataStore.Data.Meals.Single(m => m.UserId == 4 && m.Date == day);
                Assert.Equal(new object[] { status, ordered, actual, LunchUserSelectedMeal.LunchUserType.User }, new object[] { meal.Status, meal.OrderedMenuId, meal.ActualMenuId, meal.UserType });
            }
        }

        [Theory]
        [InlineData(false, 0)]  // a cancelled order that was not served leaves no record
        [InlineData(true, 1)]   // a served lunch stays, without the order
        public void CancelAnOrder(bool served, int records)
        {
            using (LunchApp app = new LunchApp())
            {
                DateTime day = DateTime.Today.AddDays(1);
                LunchChangesRepository.ChangeUserLunch(day, new Place { Id = 2 }, new Interval { Id = 2 }, 0, new List<int> { 4 }, 7, 1);
                if (served)
                    LunchChangesRepository.ChangeUserLunch(day, new Place { Id = 2 }, new Interval { Id = 2 }, 0, new List<int> { 4 }, 7, 2);
                LunchChangesRepository.ChangeUserLunch(day, new Place { Id = 2 }, new Interval { Id = 2 }, 0, new List<int> { 4 }, 0, 1);
                Assert.Equal(records, DataStore.Data.Meals.Count(m => m.UserId == 4 && m.Date == day && m.OrderedMenuId == 0));
                Assert.Equal(records, DataStore.Data.Meals.Count(m => m.UserId == 4 && m.Date == day));
            }
        }
    }
}
