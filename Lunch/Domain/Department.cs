using System.Collections.Generic;

namespace Fentevo.Domain
{
    /// <summary>A department with its subdepartments (a tree).</summary>
    public class Department
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<Department> Departments { get; set; } = new List<Department>();
    }
}
