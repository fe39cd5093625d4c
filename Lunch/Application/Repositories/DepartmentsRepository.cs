using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
    public static class DepartmentsRepository
    {
        /// <summary>The top departments, each with its subdepartments.</summary>
        public static List<Department> GetAll()
        {
            return DataStore.Data.Departments.ToList();
        }

        /// <summary>Every department of the tree, parents before their subdepartments.</summary>
        public static List<Department> GetAllList()
        {
            List<Department> all = new List<Department>();
            foreach (Department d in DataStore.Data.Departments)
            {
                all.Add(d);
                all.AddRange(GetAllSubDepartments(d));
            }
            return all;
        }

        /// <summary>The department with this id, with or without its subdepartments; null if none.</summary>
        public static Department Get(int id, bool withSubDepartments)
        {
            Department department = GetAllList().FirstOrDefault(d => d.Id == id);
            if (department == null || withSubDepartments)
                return department;
            return new Department { Id = department.Id, Name = department.Name };
        }

        /// <summary>All departments below this one, at any depth.</summary>
        public static List<Department> GetAllSubDepartments(Department department)
        {
            List<Department> all = new List<Department>();
            foreach (Department d in department.Departments)
            {
                all.Add(d);
                all.AddRange(GetAllSubDepartments(d));
            }
            return all;
        }
    }
}
