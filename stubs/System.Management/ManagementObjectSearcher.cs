// Stand-in for System.Management (WMI): ManagementObjectSearcher, ManagementObjectCollection and
// ManagementBaseObject. Mono's System.Management answers every query with
// NotImplementedException, as these machines have no WMI host. This one answers
// "SELECT * FROM <class>" queries for the two classes the library asks for, from the stand-in
// devices this machine has: Win32_USBHub lists the FTDI chips the FTD2XX_NET stand-in's setting
// (FTD2XX_NET_DEVICES) names, with DeviceID "USB\VID_0403&PID_6001\<serial>"; Win32_SerialPort
// lists the ports of the environment variable WMI_SERIAL_PORTS ("port=serial" or "port", separated
// by ';', e.g. "COM3=JAK00002" for a reader behind a USB serial port, PNPDeviceID
// "FTDIBUS\VID_0403+PID_6001\<serial>") and then the ports SerialPort.GetPortNames gives. Any other
// class answers with an empty collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        public const string SerialPortsSetting = "WMI_SERIAL_PORTS";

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
            List<ManagementBaseObject> found = new List<ManagementBaseObject>();
            if (words[from + 1].Equals("Win32_USBHub", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string[] device in Pairs(Environment.GetEnvironmentVariable(FTD2XX_NET.FTDI.DevicesSetting)))
                {
                    found.Add(new ManagementBaseObject(new Dictionary<string, object> { { "DeviceID", @"USB\VID_0403&PID_6001\" + device[0] } }));
                }
            }
            else if (words[from + 1].Equals("Win32_SerialPort", StringComparison.OrdinalIgnoreCase))
            {
                List<string[]> ports = Pairs(Environment.GetEnvironmentVariable(SerialPortsSetting));
                ports.AddRange(System.IO.Ports.SerialPort.GetPortNames().Select(p => new[] { p }));
                foreach (string[] port in ports.GroupBy(p => p[0]).Select(g => g.First()))
                {
                    found.Add(new ManagementBaseObject(new Dictionary<string, object>
                    {
                        { "DeviceID", port[0] },
                        { "PNPDeviceID", port.Length > 1 ? @"FTDIBUS\VID_0403+PID_6001\" + port[1] : null }
                    }));
                }
            }
            return new ManagementObjectCollection(found);
        }

        /// <summary>"a=b;c" as {a, b}, {c}; empty parts are skipped.</summary>
        private static List<string[]> Pairs(string setting)
        {
            return (setting ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=').Select(v => v.Trim()).ToArray()).ToList();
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
