// Stand-in settings of the FentevoSDKV9 controller SDK: which simulated V9 devices answer on which
// communication line. A line is named as its SDKCommunicationLineM was built: "host:port" for a
// network line (nothing is opened; the name only picks the devices), the port name for a serial
// line. A caller (a test, the example) puts devices on a line before it adds the controllers, and
// takes one away to make its controller fail.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FentevoSDKV9
{
    public static class SDKV9Devices
    {
        /// <summary>Guards every device and line of the stand-in: the manager's workers and the caller meet here.</summary>
        internal static readonly object Sync = new object();

        private static readonly Dictionary<string, Dictionary<byte, SDKV9Device>> lines =
            new Dictionary<string, Dictionary<byte, SDKV9Device>>(StringComparer.OrdinalIgnoreCase);

        public static string LineName(string host, ushort port)
        {
            return host + ":" + port;
        }

        /// <summary>Puts the device on the line at its address, in place of any device there.</summary>
        public static SDKV9Device Add(string line, SDKV9Device device)
        {
            lock (Sync)
            {
                Dictionary<byte, SDKV9Device> devices;
                if (!lines.TryGetValue(line, out devices))
                {
                    devices = new Dictionary<byte, SDKV9Device>();
                    lines[line] = devices;
                }
                devices[device.Address] = device;
                return device;
            }
        }

        /// <summary>Takes the device at the address off the line; its state is kept for a later Add.</summary>
        public static SDKV9Device Remove(string line, byte address)
        {
            lock (Sync)
            {
                SDKV9Device device = Get(line, address);
                if (device != null)
                {
                    lines[line].Remove(address);
                }
                return device;
            }
        }

        public static SDKV9Device Get(string line, byte address)
        {
            lock (Sync)
            {
                Dictionary<byte, SDKV9Device> devices;
                SDKV9Device device;
                return lines.TryGetValue(line, out devices) && devices.TryGetValue(address, out device) ? device : null;
            }
        }

        public static byte[] Addresses(string line)
        {
            lock (Sync)
            {
                Dictionary<byte, SDKV9Device> devices;
                return lines.TryGetValue(line, out devices) ? devices.Keys.OrderBy(a => a).ToArray() : new byte[0];
            }
        }

        /// <summary>A device that took a new address answers there from now on.</summary>
        internal static void Readdress(SDKV9Device device, byte newAddress)
        {
            foreach (Dictionary<byte, SDKV9Device> devices in lines.Values)
            {
                byte old = device.Address;
                SDKV9Device there;
                if (devices.TryGetValue(old, out there) && there == device)
                {
                    devices.Remove(old);
                    devices[newAddress] = device;
                }
            }
        }
    }
}
