using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.Lunch;

namespace Fentevo.Application.Repositories.Lunch
{
    public static class LunchMenuRepository
    {
        /// <summary>The menus of this supplier; a supplier id below 0 gives every menu.</summary>
        public static List<LunchMenu> GetLunchMenus(int supplierId)
        {
            return DataStore.Data.Menus.Where(m => supplierId < 0 || m.SupplierId == supplierId).ToList();
        }

        /// <summary>The menu with this id, or null when there is none.</summary>
        public static LunchMenu GetLunchMenu(int id)
        {
            return DataStore.Data.Menus.FirstOrDefault(m => m.Id == id);
        }

        /// <summary>Stores a new menu under the next free id.</summary>
        public static void AddLunchMenu(LunchMenu menu)
        {
            menu.Id = DataStore.NextId(DataStore.Data.Menus, m => m.Id);
            DataStore.Data.Menus.Add(menu);
            DataStore.Save();
        }

        /// <summary>Replaces the stored menu that has this menu's id.</summary>
        public static void UpdateMenu(LunchMenu menu)
        {
            int index = DataStore.Data.Menus.FindIndex(m => m.Id == menu.Id);
            if (index >= 0)
            {
                DataStore.Data.Menus[index] = menu;
                DataStore.Save();
            }
        }

        public static void RemoveMenu(LunchMenu menu)
        {
            DataStore.Data.Menus.RemoveAll(m => m.Id == menu.Id);
            DataStore.Save();
        }
    }
}
