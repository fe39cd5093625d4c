using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
    public static class UsersRepository
    {
        public static List<User> GetAllUsers()
        {
            return DataStore.Data.Users.OrderBy(u => u.LastAndFirstName).ToList();
        }

        /// <summary>The user with this id, or null when there is none.</summary>
        public static User GetUserIfSet(int id)
        {
            return DataStore.Data.Users.FirstOrDefault(u => u.Id == id);
        }
    }
}
