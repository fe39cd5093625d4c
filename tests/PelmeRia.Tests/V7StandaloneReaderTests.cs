using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using PelmeRia;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>A stand-alone reader added alone on its line, on the reader stand-in.</summary>
    public class V7StandaloneReaderTests : IDisposable
    {
        private readonly StandaloneReaderDevice device = new StandaloneReaderDevice(0, 1).Start();
        private readonly PelmeRiaManager manager = new PelmeRiaManager();
        private readonly int id;

        public V7StandaloneReaderTests()
        {
            manager.Start();
            // The reader is added once here, and the jobs in Run are queued on its id.
            id = manager.AddController(0, "StandaloneReader", Line("1", "ComCommunicationTimeout", "100"));
        }

        private FentevoData Line(string address, string setting, string value)
        {
            var data = new FentevoData();
            data.Add("Transport", "Socket");
            data.Add("Host", "127.0.0.1");
            data.Add("Port", device.Port.ToString());
            data.Add("Address", address);
            data.Add("ControllerType", "RFinger");
            data.Add(setting, value);
            return data;
        }

        public void Dispose()
        {
            manager.Stop();
            device.Dispose();
        }

        /// <summary>
        /// Unlike the V7 helper, this also asserts STATUS_OK.
        /// </summary>
        private T Run<T>(T operation) where T : FentevoOperationBase
        {
            Assert.True(manager.AddOperation(id, operation));
            Assert.True(operation.Wait(30000));
            Assert.Equal(FentevoOperationBase.STATUS_OK, operation.Status);
            return operation;
        }

        [Fact]
        public void CardReadsComeInAsEvents()
        {
            var received = new ConcurrentQueue<FentevoEvent>();
            manager.OnGetEvents = events => { foreach (var e in events) received.Enqueue(e); };
            manager.StartGetEvents();

            // 0x123456 = 1193046, the token expected below. The loop waits up to 100 × 50 ms, and
            // Single fails on zero events or on more than one.
            device.PresentCard(0x123456);
            for (int i = 0; i < 100 && received.IsEmpty; i++) Thread.Sleep(50);

            FentevoEvent read = received.Single();
            Assert.Equal("1193046/1/3", read.UserToken + "/" + read.Reader + "/" + read.EventId);
            Assert.Equal(id, read.ControllerId);
        }

        [Fact]
        public void EnrollFingerReadsTheTemplateOfThePresentedFinger()
        {
            device.PresentFinger("left thumb");
            var op = Run(new FentevoOperationEnrollFinger(3, id, ControllerType.MATEO, null));

            byte[] template = Convert.FromBase64String(op.GetTemplate());
            Assert.Equal(1024, template.Length);
            // The 1024-byte template starts with the finger's text repeated.
            Assert.StartsWith("left thumbleft thumb", System.Text.Encoding.ASCII.GetString(template));
            Assert.Null(device.Template(3));
        }

        [Fact]
        public void ReaderWithANonNumericComDelayIsAdded()
        {
            // A ComDelay that is not a number does not stop the reader being added.
            Assert.True(manager.HasController(manager.AddController(0, "StandaloneReader", Line("2", "ComDelay", "slow"))));
        }

        [Fact]
        public void SavedTemplateIsReadBackAndDeleted()
        {
            // Bytes i × 7 + 0x81 cut to 8 bits, so the template is not a constant pattern.
            byte[] template = Enumerable.Range(0, 1024).Select(i => (byte)(i * 7 + 0x81)).ToArray();
            Run(new FentevoOperationSaveFingerTemplate(5, id, Convert.ToBase64String(template), ControllerType.MATEO));
            Assert.Equal(template, device.Template(5));

            IFentevoController reader = manager.GetController(id);
            // ReadFingerTemplate is called on the controller itself rather than as a queued job,
            // run on a task so that the 10000 wait bounds it.
            Task<string> read = Task.Run(() => reader.ReadFingerTemplate(5));
            Assert.True(read.Wait(10000));
            Assert.Equal(template, Convert.FromBase64String(read.Result));

            Run(new FentevoOperationDeleteFingerTemplate(5, id, false, ControllerType.MATEO));
            Assert.Null(device.Template(5));
        }
    }
}
