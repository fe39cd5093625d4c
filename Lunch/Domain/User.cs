/*
 * A lunch user; UsersRepository lists users sorted by LastAndFirstName.
 */
namespace Fentevo.Domain
{
    public class User
    {
        public int Id { get; set; }
        public string LastAndFirstName { get; set; }
        public string PersonalId { get; set; }
        public int DepartmentId { get; set; }
        public bool PaysForLunch { get; set; }
    }
}
