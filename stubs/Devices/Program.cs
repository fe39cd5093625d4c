// Starts the device stand-ins on 127.0.0.1 and keeps them running until an empty line is read
// (with no input, until the process is ended).
// Settings come from Devices.exe.config (appSettings); arguments Key=Value override them. Each
// stand-in is one line in the start list below.
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Devices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                settings[key] = ConfigurationManager.AppSettings[key];
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq > 0) settings[arg.Substring(0, eq)] = arg.Substring(eq + 1);
            }

            V7Device v7 = V7Device.FromSettings(settings).Start();
            StandaloneReaderDevice reader = StandaloneReaderDevice.FromSettings(settings).Start();
            List<IDisposable> running = new List<IDisposable> { v7, reader };
            running.Add(FaceTerminal.FromSettings(settings).Start());
            running.Add(NetworkModule.FromSettings(settings).Start());

            Console.WriteLine("V7 controller on 127.0.0.1:" + v7.Port + " address " + v7.Address + ", stand-alone reader on 127.0.0.1:" + reader.Port);
            Console.WriteLine("Network module " + settings["NetModuleMac"] + " on UDP 127.0.0.1:" + NetworkModule.DiscoveryPort + " (a caller's discovery reaches it with PELMERIA_DISCOVERY_ADDRESS=127.0.0.1)");
            Console.WriteLine("Commands: card <reader> <number> (V7), readercard <number>, finger <name>; an empty line stops.");
            string line;
            while ((line = Console.ReadLine()) != "")
            {
                if (line == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
                string[] w = line.Split(' ');
                if (w[0] == "card" && w.Length == 3) v7.PresentCard(int.Parse(w[1]), uint.Parse(w[2]));
                else if (w[0] == "readercard" && w.Length == 2) reader.PresentCard(uint.Parse(w[1]));
                else if (w[0] == "finger" && w.Length == 2) reader.PresentFinger(w[1]);
                else Console.WriteLine("?");
            }
            running.ForEach(d => d.Dispose());
        }
    }
}
