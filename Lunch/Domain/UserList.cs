/*
 * Named user lists with an owner id, and the links that put users on them by id.
 */
namespace Fentevo.Domain
{
    public class UserList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int OwnerId { get; set; }
    }

    /// <summary>One user on one user list.</summary>
    public class UserListMember
    {
        public int UserListId { get; set; }
        public int UserId { get; set; }
    }
}
