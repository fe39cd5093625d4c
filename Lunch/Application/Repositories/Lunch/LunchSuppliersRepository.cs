using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories.Lunch
{
    public static class LunchSuppliersRepository
    {
        /// <summary>Id to name of this supplier; a supplier id below 0 gives every supplier.</summary>
        public static Dictionary<int, string> GetLunchSuppliers(int supplierId)
        {
            return DataStore.Data.Suppliers.Where(s => supplierId < 0 || s.Id == supplierId).ToDictionary(s => s.Id, s => s.Name);
        }
    }
}
