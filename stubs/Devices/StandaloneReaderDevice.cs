// Stand-in for a stand-alone card and fingerprint reader on TCP 127.0.0.1, as the library's
// FentevoStandaloneReaderController talks to it. A card held to it (PresentCard) is sent unasked as
// one text frame: 16 hex digits of 8 bytes (card number in bytes 3 to 5), 2 hex digits of their
// XOR, CR. Fingerprints go through the V7 memory frames of V7Device: a command byte at 0x48000
// (0x04 take a new finger, 0x01 read, 0x02 write, 0x10 delete a template; 0x80 error), the template
// position at 0x48004 (4 bytes, low byte first) and the template at 0x48080 (1024 bytes). A new
// finger comes from PresentFinger; its template is made from the finger's name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devices
{
    public class StandaloneReaderDevice : V7Device
    {
        private const int FINGER = 0x48000, POSITION = 0x48004, TEMPLATE = 0x48080, TEMPLATE_LENGTH = 1024;

        private readonly Dictionary<uint, byte[]> templates = new Dictionary<uint, byte[]>();
        private readonly Queue<string> fingers = new Queue<string>();

        public StandaloneReaderDevice(int port, byte address) : base(port, address, "", "0.0.0")
        {
            Write(FINGER, new byte[8]);
        }

        /// <summary>Settings ReaderPort, ReaderAddress.</summary>
        public static new StandaloneReaderDevice FromSettings(IDictionary<string, string> s)
        {
            return new StandaloneReaderDevice(int.Parse(s["ReaderPort"]), byte.Parse(s["ReaderAddress"]));
        }

        public new StandaloneReaderDevice Start()
        {
            base.Start();
            return this;
        }

        public void PresentCard(uint card)
        {
            byte[] b = { 0, 0, 0, (byte)(card >> 16), (byte)(card >> 8), (byte)card, 0, 0 };
            string frame = string.Concat(b.Select(x => x.ToString("X2"))) + b.Aggregate((x, y) => (byte)(x ^ y)).ToString("X2") + "\r";
            Push(Encoding.ASCII.GetBytes(frame));
        }

        /// <summary>A finger laid on the sensor, taken by the next (or a waiting) new finger command.</summary>
        public void PresentFinger(string finger)
        {
            lock (sync)
            {
                fingers.Enqueue(finger);
                Fingerprint();
            }
        }

        /// <summary>The template stored at a position, null when there is none.</summary>
        public byte[] Template(uint position)
        {
            lock (sync)
            {
                byte[] t;
                return templates.TryGetValue(position, out t) ? t : null;
            }
        }

        protected override void Written(int address, int length)
        {
            base.Written(address, length);
            if (address <= FINGER && address + length > FINGER)
                Fingerprint();
        }

        /// <summary>Carries out the command byte and clears it; a new finger command waits for a finger.</summary>
        private void Fingerprint()
        {
            byte command = Read(FINGER, 1)[0];
            uint position = BitConverter.ToUInt32(Read(POSITION, 4), 0);
            bool ok = true;
            if ((command & 0x04) != 0)
            {
                if (fingers.Count == 0) return;
                byte[] name = Encoding.UTF8.GetBytes(fingers.Dequeue());
                templates[position] = Enumerable.Range(0, TEMPLATE_LENGTH).Select(i => name[i % name.Length]).ToArray();
            }
            if ((command & 0x02) != 0)
                templates[position] = Read(TEMPLATE, TEMPLATE_LENGTH);
            if ((command & 0x01) != 0)
            {
                byte[] t;
                ok = templates.TryGetValue(position, out t);
                if (ok) Write(TEMPLATE, t);
            }
            if ((command & 0x10) != 0)
            {
                if (position == 0xFFFF) templates.Clear();
                else templates.Remove(position);
            }
            Write(FINGER, new[] { (byte)(ok ? 0 : 0x80) });
        }
    }
}
