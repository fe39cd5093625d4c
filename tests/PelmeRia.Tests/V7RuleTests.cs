/*
 * Tests V7 and stand-alone reader parts directly, without a manager. A controller built by
 * Controller gets an AnsweringStream in place of its line. Each frame it writes is decoded into
 * the command the test checks, and the answer function decides the reply. Packet turns a command
 * into command:address/length text so packet layouts compare as strings. The last test instead
 * drives the USB stream against a local TCP listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FTD2XX_NET;
using PelmeRia;
using PelmeRia.Controllers.StandaloneReader;
using PelmeRia.Controllers.V7;
using Xunit;

namespace PelmeRia.Tests
{
    public class V7RuleTests
    {
        /// <summary>
        /// A line that answers each V7 frame written to it with the data its answer gives (null: the
        /// 3-byte reply), and times out when nothing is waiting.
        /// </summary>
        private class AnsweringStream : IFentevoCommunicationStream
        {
            /// <summary>
            /// Holds each decoded command, in the order written.
            /// </summary>
            public readonly List<byte[]> Commands = new List<byte[]>();
            private readonly Func<byte[], byte[]> answer;
            /// <summary>
            /// The reply waiting for the next Read; when it is empty, Read times out.
            /// </summary>
            private byte[] pending = new byte[0];

            public AnsweringStream(Func<byte[], byte[]> answer) { this.answer = answer; }

            /// <summary>A line that gives these bytes on the first read.</summary>
            public AnsweringStream(byte[] received) { pending = received; }

            /// <summary>
            /// Removes the first byte and, after each 0xCC, the byte that follows it, keeping the
            /// 0xCC itself. Bytes 0 to 4 of the result are the frame header and the rest is the
            /// command.
            /// </summary>
            public void Write(byte[] data, int len)
            {
                var frame = new List<byte>();
                for (int i = 1; i < len; i++)
                {
                    frame.Add(data[i]);
                    if (data[i] == 0xCC) i++;
                }
                byte[] command = frame.Skip(5).ToArray();
                Commands.Add(command);
                // The reply starts with 0xE0 plus the low four bits of the first header byte, and
                // echoes the second header byte.
                byte counter = (byte)(0xE0 | frame[0] & 0x0F);
                byte[] reply = answer(command);
                // The check byte is the length plus the sum of the data bytes, mod 256; a reply
                // {1, 2} gets 2 + 1 + 2 = 5. A check equal to 0xFC, the marker of the 3-byte
                // reply, is sent as 0xFD instead.
                byte check = reply == null ? (byte)0 : (byte)(reply.Length + reply.Sum(b => b));
                pending = reply == null ? new byte[] { counter, frame[1], 0xFC }
                    : new byte[] { counter, frame[1], check == 0xFC ? (byte)0xFD : check, (byte)reply.Length }.Concat(reply).ToArray();
            }

            /// <summary>
            /// Hands over the whole waiting reply at offset in one call and clears it, so each
            /// answer is read once and the next read times out.
            /// </summary>
            public int Read(ref byte[] data, int offset)
            {
                if (pending.Length == 0) throw new TimeoutException();
                Array.Copy(pending, 0, data, offset, pending.Length);
                int n = pending.Length;
                pending = new byte[0];
                return n;
            }

            public void Open(FentevoData settings) { }
            public void Close() { }
            public void Clear() { }
            public void SetReadTimeout(int timeout) { }
            public int GetReadTimeout() { return 100; }
            public void Dispose() { }
        }

        /// <summary>
        /// Command bytes 1 to 3 are a 24-bit address and bytes 4 to 5 a 16-bit length, with data
        /// starting at byte 6. For example, {5, 0x01, 0x00, 0x08, 0, 128} gives 5:10008/128.
        /// </summary>
        private static string Packet(byte[] command)
        {
            return command[0] + ":" + (command[1] << 16 | command[2] << 8 | command[3]).ToString("X") + "/" + (command[4] << 8 | command[5]);
        }

        /// <summary>
        /// Adds a socket controller at address 1, then swaps its stream for the given one.
        /// </summary>
        private static FentevoV7Controller Controller(AnsweringStream stream)
        {
            var controller = new FentevoV7Controller(3);
            var data = new FentevoData();
            data.Add("Transport", "Socket");
            data.Add("Address", "1");
            controller.Add(data);
            controller.SetCommunicationStream(stream);
            return controller;
        }

        // Packets never cross a record: with 11-byte records a packet carries 121 bytes.
        [Theory]
        [InlineData(0, new[] { "5:10008/128", "5:10088/128", "5:10108/44" })]
        [InlineData(11, new[] { "5:10008/121", "5:10081/121", "5:100FA/58" })]
        public void MemoryWriteSplitsIntoPackets(int chunk, string[] packets)
        {
            // Every write gets the short 3-byte reply.
            var stream = new AnsweringStream(c => null);
            var controller = Controller(stream);
            byte[] memory = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();

            // Chunk 0 gives 128-byte packets at 0x10008, 0x10088 and 0x10108, with 300 − 256 = 44
            // bytes left. Chunk 11 gives 11 × 11 = 121-byte packets: 0x10008 + 0x79 = 0x10081,
            // then 0x100FA, with 300 − 242 = 58 bytes left.
            controller.MemoryWrite(0x10008, memory, chunk);

            Assert.Equal(packets, stream.Commands.Select(Packet));
            Assert.Equal(memory, stream.Commands.SelectMany(c => c.Skip(6)));
            // A record size of 129 cannot fit in a 128-byte packet, so the call throws.
            Assert.Throws<Exception>(() => controller.MemoryWrite(0x10008, memory, 129));
        }

        [Fact]
        public void MemoryReadJoinsPacketsOfAtMost128Bytes()
        {
            // Each byte read is the low byte of its address.
            var stream = new AnsweringStream(c => Enumerable.Range(c[3], c[4] << 8 | c[5]).Select(i => (byte)i).ToArray());

            // 300 bytes from 0x20000 are requested as 128 + 128 + 44. The packet at 0x20080 is
            // answered from 0x80 on, so the joined bytes run 0 to 255 and then 0 to 43.
            byte[] read = Controller(stream).MemoryRead(0x20000, 300);

            Assert.Equal(new[] { "6:20000/128", "6:20080/128", "6:20100/44" }, stream.Commands.Select(Packet));
            Assert.Equal(Enumerable.Range(0, 300).Select(i => (byte)i), read);
        }

        [Fact]
        public void EventsAreDecodedAndAcknowledgedThroughThePollFlag()
        {
            int year = DateTime.Now.Year - 1;
            // The year's parity goes in bit 7 of the first byte, and last year's date is expected
            // back.
            byte parity = (byte)(year % 2 << 7);
            // 4 March 05:06:07 packed (month 3, day 4, hour 5, minute 6, second 7) = 19 0A 30 E0, reader in the low 5 bits.
            byte[] card = { (byte)(parity | 0x19), 0x0A, 0x30, 0xE2, 3, 1, 2, 3 };      // reader 2, event 3, card 66051
            // Keypad records carry 0x80, with the key shifted left by 3 and the keypad event in
            // the low three bits: 0x80 | 5 << 3 | 0 = 0xA8.
            byte[] key0 = { (byte)(parity | 0x19), 0x0A, 0x30, 0xE1, 0x80 | 5 << 3 | 0, 0, 0, 0 }; // key 5, keypad event 0
            byte[] key5 = { (byte)(parity | 0x19), 0x0A, 0x30, 0xE1, 0x80 | 2 << 3 | 5, 0, 0, 0 }; // key 2, keypad event 5
            byte[] status = { 0, 0, 0x01, 0, 0, 0, 0x80 };                                   // output of door 1 on
            // Counts poll commands: only the first poll returns events, and each later one returns
            // only the status.
            int polls = 0;
            var stream = new AnsweringStream(c =>
            {
                if (c[0] == 6) return Enumerable.Repeat((byte)7, c[5]).ToArray(); // application area: version 7.7.7
                if (c[0] != 7) return null;
                // The four event records follow the 7 status bytes, with the last record sent
                // twice.
                return polls++ == 0 ? status.Concat(card).Concat(key0).Concat(key5).Concat(key5).ToArray() : status;
            });
            var controller = Controller(stream);

            FentevoEvent[] events = controller.GetNewEvents();
            // These later polls are made only for the flags they send, which are checked below.
            controller.GetNewEvents();
            controller.GetNewEvents();

            // The repeated last event is dropped; keypad event 0 becomes 16, 5 becomes 13.
            Assert.Equal(new[] { "2/3/0/66051", "1/16/5/0", "1/13/2/0" }, events.Select(e => e.Reader + "/" + e.EventId + "/" + e.Key + "/" + e.UserToken));
            Assert.All(events, e => Assert.Equal(new DateTime(year, 3, 4, 5, 6, 7), e.Time));
            Assert.Equal(PelmeRiaDoorStatus.OPENED, controller.GetDoorStatus(1));
            Assert.Equal(PelmeRiaDoorStatus.CLOSED, controller.GetDoorStatus(2));
            // Flag 0x60 at first; events received turn bit 4 over (0x50); a reply without events sets 0x60 again.
            Assert.Equal(new byte[] { 0x60, 0x50, 0x60 }, stream.Commands.Where(c => c[0] == 7).Select(c => c[1]));
        }

        [Fact]
        public void FindResponsesAreTheAddressesOfWholeReplies()
        {
            // Each reply is a 4-byte header, whose second byte is the address and whose length
            // byte is 9, followed by 9 data bytes: 13 bytes in all.
            byte[] reply5 = new byte[] { 0xE3, 5, 0, 9 }.Concat(new byte[9]).ToArray();
            byte[] reply9 = new byte[] { 0xE4, 9, 0, 9 }.Concat(new byte[9]).ToArray();
            // Two stray bytes before, a cut reply after.
            byte[] received = new byte[] { 0x11, 0xE0 }.Concat(reply5).Concat(reply9).Concat(reply5.Take(12)).ToArray();

            // Only complete 13-byte replies count: the stray bytes before them are passed over,
            // and the 12-byte tail is not reported.
            Assert.Equal(new byte[] { 5, 9 }, new FentevoV7Command().ReceiveFindResponses(new AnsweringStream(received)));
        }

        [Theory]
        [InlineData("000000102030\r\n", "8405184")]         // 14 bytes: hex digits 5-10, each byte bit-reversed
        [InlineData("00000012345600007\r", null)]             // other length: nothing
        [InlineData("000000123456000070\r", "1193046")]     // 19 bytes: digits 6-11, XOR of the 8 bytes = 70
        [InlineData("000000123456000071\r", null)]          // bad XOR: nothing
        public void ReaderFramesAreDecoded(string frame, string card)
        {
            // The reader built with 4 reports its events under controller id 4.
            var reader = new FentevoStandaloneReaderController(4);
            var data = new FentevoData();
            data.Add("Address", "1");
            reader.Add(data);
            // The whole frame arrives in a single read.
            reader.SetCommunicationStream(new AnsweringStream(System.Text.Encoding.ASCII.GetBytes(frame)));

            FentevoEvent[] events = reader.GetNewEvents();

            // In the first frame, digits 5 to 10 (counting from 0) are 010203; bytes 01 02 03
            // reversed bit by bit give 80 40 C0 = 8405184. In the third frame, hex 123456 =
            // 1193046.
            Assert.Equal(card, events.Select(e => e.UserToken).SingleOrDefault());
            Assert.All(events, e => Assert.Equal("4/1/3", e.ControllerId + "/" + e.Reader + "/" + e.EventId));
        }

        [Fact]
        public void UsbReadTakesWhatFitsAfterTheOffsetAndLeavesTheRestWaiting()
        {
            // Port 0 lets the system pick a free port. The mapping below points serial JAK00009 at
            // it, so the USB stream connects to this listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable(FTDI.DevicesSetting, "JAK00009=" + ((IPEndPoint)listener.LocalEndpoint).Port);
            var settings = new FentevoData();
            settings.Add("USBSerialNumber", "JAK00009");
            using (var stream = new FentevoUSBCommunicationStream())
            {
                stream.Open(settings);
                stream.Clear();
                using (TcpClient device = listener.AcceptTcpClient())
                {
                    device.GetStream().Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, 0, 12);
                    // Gives the 12 bytes time to arrive before reading.
                    Thread.Sleep(200);
                    byte[] data = new byte[10];

                    // The 10-byte buffer has room for 6 bytes after offset 4, so the first read
                    // returns 6. The other 6 wait for the next read, which fills the buffer from
                    // offset 0.
                    Assert.Equal(6, stream.Read(ref data, 4));
                    Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6 }, data);
                    Assert.Equal(6, stream.Read(ref data, 0));
                    Assert.Equal(new byte[] { 7, 8, 9, 10, 11, 12 }, data.Take(6));
                }
            }
            listener.Stop();
        }
    }
}
