using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
    public static class UserListsRepository
    {
        /// <summary>Every membership of a user on a user list.</summary>
        public static List<UserListMember> GetAll()
        {
            return DataStore.Data.UserListMembers.ToList();
        }

        /// <summary>The user lists of this owner (a supplier id; below 0: every owner), or every list when all is set.</summary>
        public static List<UserList> GetByOwner(int ownerId, bool all)
        {
            return DataStore.Data.UserLists.Where(ul => all || ownerId < 0 || ul.OwnerId == ownerId).OrderBy(ul => ul.Name).ToList();
        }
    }
}
