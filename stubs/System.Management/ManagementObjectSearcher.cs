// Stand-in for System.Management (WMI): ManagementObjectSearcher, ManagementObjectCollection and
// ManagementBaseObject. Mono's System.Management answers every query with
// NotImplementedException, as these machines have no WMI host. This one answers
// "SELECT * FROM <class>" queries from the instances it holds for each class; the library asks
// for Win32_SerialPort and Win32_USBHub. No instances are held yet (the issues that add the device
// stand-ins list them), so a query answers with an empty collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Dictionary<string, List<ManagementBaseObject>> instances =
            new Dictionary<string, List<ManagementBaseObject>>(StringComparer.OrdinalIgnoreCase);

        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            string[] words = queryString.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("from", StringComparison.OrdinalIgnoreCase));
            if (words.Length < 4 || !words[0].Equals("select", StringComparison.OrdinalIgnoreCase) || from < 0 || from + 1 >= words.Length)
            {
                throw new ManagementException("Invalid query: " + queryString);
            }
            List<ManagementBaseObject> found;
            lock (instances)
            {
                instances.TryGetValue(words[from + 1], out found);
                return new ManagementObjectCollection(found == null ? new List<ManagementBaseObject>() : found.ToList());
            }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        public ManagementBaseObject(IDictionary<string, object> properties)
        {
            this.properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (!properties.TryGetValue(propertyName, out value))
            {
                throw new ManagementException("Not found: " + propertyName);
            }
            return value;
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
