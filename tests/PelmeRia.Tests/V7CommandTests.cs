/*
 * Checks how FentevoV7Command frames a request and accepts a reply, using ScriptedStream in place
 * of a real line. A built frame is a leading 0xCC, a counter, the address, a checksum, a two-byte
 * length and the data. On the line, any 0xCC in the data is doubled. A reply must carry the
 * command's counter, and its data is checked against its checksum only when GetReplyData is
 * called.
 */
using System;
using System.Collections.Generic;
using PelmeRia;
using PelmeRia.Controllers.V7;
using Xunit;

namespace PelmeRia.Tests
{
    public class V7CommandTests
    {
        /// <summary>A line that records what is written and answers with the bytes it is given.</summary>
        private class ScriptedStream : IFentevoCommunicationStream
        {
            public readonly List<byte> Written = new List<byte>();
            public byte[] Answer = new byte[0];
            private int timeout = 100;

            public void Open(FentevoData settings) { }
            public void Write(byte[] data, int len) { for (int i = 0; i < len; i++) Written.Add(data[i]); }
            public int Read(ref byte[] data, int offset)
            {
                // Once the scripted answer is used up, Read throws TimeoutException, so each
                // exchange sees exactly one chunk.
                if (Answer.Length == 0) throw new TimeoutException();
                // The whole answer is copied at offset in one call, so data must already be large
                // enough to hold it.
                Array.Copy(Answer, 0, data, offset, Answer.Length);
                int n = Answer.Length;
                Answer = new byte[0];
                return n;
            }
            public void Close() { }
            public void Clear() { }
            public void SetReadTimeout(int timeout) { this.timeout = timeout; }
            public int GetReadTimeout() { return timeout; }
            public void Dispose() { }
        }

        [Fact]
        public void BuildFramesCounterAddressLengthAndChecksumAndDoublesCC()
        {
            var command = new FentevoV7Command();
            command.CryptByte = 0x5A;
            command.Build(5, new byte[] { 0x10, 0xCC, 0x20 });

            // Checksum: E2+05+00+03+10+CC+20 = 0x1E6 -> E6, XOR 5A = BC.
            byte[] frame = new byte[9];
            // CopyBufferTo gives the frame as built: 9 bytes, with the 0xCC data byte still
            // single.
            Assert.Equal(9, command.CopyBufferTo(ref frame));
            Assert.Equal(new byte[] { 0xCC, 0xE2, 0x05, 0xBC, 0x00, 0x03, 0x10, 0xCC, 0x20 }, frame);

            var stream = new ScriptedStream { Answer = new byte[] { 0xE2, 0x05, 0x3D, 0x02, 0xAA, 0xBB } };
            command.SendAndReceive(stream);
            // On the line the data 0xCC is sent twice, making 10 bytes, while the leading 0xCC is
            // not doubled.
            Assert.Equal(new byte[] { 0xCC, 0xE2, 0x05, 0xBC, 0x00, 0x03, 0x10, 0xCC, 0xCC, 0x20 }, stream.Written);
        }

        // Reply checksum: 02+AA+BB = 0x167 -> 67, XOR 5A = 3D; its complement C2 is taken too.
        [Theory]
        [InlineData(0x3D, true)]
        [InlineData(0xC2, true)]
        [InlineData(0x3E, false)]
        public void ReplyDataIsCheckedAgainstItsChecksum(byte checksum, bool accepted)
        {
            var command = new FentevoV7Command();
            command.CryptByte = 0x5A;
            command.Build(5, new byte[] { 0x01 });
            // The reply here is counter E2 as in the built command, then 05, the checksum, a
            // length of 2 and the two data bytes.
            var stream = new ScriptedStream { Answer = new byte[] { 0xE2, 0x05, checksum, 0x02, 0xAA, 0xBB } };
            command.SendAndReceive(stream);

            // A bad checksum does not make SendAndReceive fail; only GetReplyData throws.
            if (accepted)
                Assert.Equal(new byte[] { 0xAA, 0xBB }, command.GetReplyData());
            else
                Assert.Throws<FentevoExceptionBadData>(() => command.GetReplyData());
        }

        [Fact]
        public void ReplyWithAnotherCounterIsRejectedAndEmptyReplyHasNoData()
        {
            var command = new FentevoV7Command();
            command.Build(5, new byte[] { 0x01 });
            // E7 is not the counter E2 of the freshly built command, so the reply is rejected.
            var stream = new ScriptedStream { Answer = new byte[] { 0xE7, 0x05, 0x00, 0x00 } };
            Assert.Throws<FentevoExceptionCommunication>(() => command.SendAndReceive(stream));

            command.Build(5, new byte[] { 0x01 });
            // Building again moves the counter to E3. A three-byte reply with that counter and no
            // length byte yields empty data.
            stream.Answer = new byte[] { 0xE3, 0x05, 0xFC };
            command.SendAndReceive(stream);
            Assert.Empty(command.GetReplyData());
        }
    }
}
