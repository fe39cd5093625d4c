/*
 * Turns a lunch change for many people into per-user meal records in the shared data store, then
 * saves once. The given ids are first resolved to user ids by their type. For each user, the
 * record for that day, place and interval is found or created, and its ordered or served menu and
 * status are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;

namespace Fentevo.Application.Repositories.Lunch
{
    public static class LunchChangesRepository
    {
        /// <summary>
        /// Records a lunch for people on a day at a place and interval. userType says what ids
        /// are: 0 user ids, 1 department ids, 2 user list ids. kind 1 sets the ordered menu
        /// (menu id 0 cancels the order), kind 2 marks the lunch served with this menu (0: menu
        /// not known).
        /// </summary>
        public static void ChangeUserLunch(DateTime day, Place place, Interval interval, int userType, List<int> ids, int lunchMenuId, int kind)
        {
            List<int> userIds;
            switch (userType)
            {
                // Department ids match only users whose own DepartmentId is listed, so
                // subdepartments count only when their ids are passed too.
                case 1:
                    userIds = DataStore.Data.Users.Where(u => ids.Contains(u.DepartmentId)).Select(u => u.Id).ToList();
                    break;
                case 2:
                    userIds = DataStore.Data.UserListMembers.Where(m => ids.Contains(m.UserListId)).Select(m => m.UserId).Distinct().ToList();
                    break;
                default:
                    userIds = ids.Distinct().ToList();
                    break;
            }

            List<LunchUserSelectedMeal> meals = DataStore.Data.Meals;
            foreach (int userId in userIds)
            {
                // Matching is by calendar day, so the time of day in day is ignored, and a new
                // record stores day.Date.
                LunchUserSelectedMeal meal = meals.FirstOrDefault(m => m.UserId == userId && m.Date.Date == day.Date
                    && m.PlaceId == place.Id && m.IntervalId == interval.Id);
                if (meal == null)
                {
                    meal = new LunchUserSelectedMeal { UserId = userId, Date = day.Date, PlaceId = place.Id, IntervalId = interval.Id, UserType = LunchUserSelectedMeal.LunchUserType.User };
                    meals.Add(meal);
                }

                // Any kind other than 2 is treated as an order.
                if (kind == 2)
                {
                    meal.ActualMenuId = lunchMenuId;
                    meal.Status = LunchUserSelectedMeal.LunchStatus.VoteForMeal;
                }
                else
                {
                    meal.OrderedMenuId = lunchMenuId;
                    // Once a meal is served, an order change only records the menu and keeps the
                    // status. An unserved record with menu 0 is deleted, and an order for a past
                    // day becomes MissedMeal.
                    if (meal.Status != LunchUserSelectedMeal.LunchStatus.VoteForMeal)
                    {
                        if (lunchMenuId == 0)
                            meals.Remove(meal);
                        else
                            meal.Status = day.Date < DateTime.Today ? LunchUserSelectedMeal.LunchStatus.MissedMeal : LunchUserSelectedMeal.LunchStatus.Ordered;
                    }
                }
            }
            DataStore.Save();
        }
    }
}
