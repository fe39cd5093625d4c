/*
 * Exercises a V9 controller on a stand shared by the "V9" collection. Each test adds a controller,
 * takes the simulated device from the out parameter, drives operations against it and removes the
 * controller at the end. Uploads are checked through their progress callbacks and refusals,
 * firmware signing through the byte layout of its result, protocol card data through the record
 * written onto a presented card, and fingerprint enrollment through the last progress report. Ok
 * is used where the operation has to succeed and its result is read; Run is used where a failing
 * status or message is asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FentevoSDKV9;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>Packet splitting of uploads, protocol card records and fingerprint template outcomes.</summary>
    [Collection("V9")]
    public class V9MoreRulesTests
    {
        /// <summary>
        /// Shared by every test in the collection, so each test ends by removing the controller it
        /// added.
        /// </summary>
        private readonly V9Stand stand;

        public V9MoreRulesTests(V9Stand stand)
        {
            this.stand = stand;
        }

        /// <summary>
        /// For 600 bytes, which is two full 232-byte packets and 136 bytes left over, the expected
        /// reports are 0, 50, 100, 100. A 100-byte file, shorter than one packet, reports 100 twice
        /// with no leading 0.
        /// </summary>
        [Theory]
        [InlineData(100, new[] { 100, 100 })]
        [InlineData(232, new[] { 0, 100, 100 })]
        [InlineData(600, new[] { 0, 50, 100, 100 })]
        public void UploadsGoInPacketsOf232BytesWithProgressPerFullPacket(int length, int[] progress)
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            // The bytes count up from 0, so each packet carries different content.
            byte[] file = Enumerable.Range(0, length).Select(i => (byte)i).ToArray();
            var seen = new List<int>();

            stand.Ok(id, new FentevoOperationUploadFile(file, 165, false, 0, p => seen.Add(p.Progress)));

            Assert.Equal(progress, seen);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void UploadFileBelowTheSoundTablesIsRefused()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            // Table 127 lies below the accepted range, so the operation fails and its message
            // carries the number.
            var op = stand.Run(id, new FentevoOperationUploadFile(new byte[10], 127));

            Assert.Equal("General error Wrong table number: 127", op.Message);
            stand.Manager.RemoveController(id);
        }

        /// <summary>
        /// Each row pairs an upload kind with the table the device is told to refuse, and the
        /// operation has to end in STATUS_ERROR.
        /// </summary>
        [Theory]
        [InlineData("file", (SDKV9TableM)165)]
        [InlineData("data", SDKV9TableM.EEPROM)]
        [InlineData("firmware", SDKV9TableM.MAC)]
        public void UploadToATableTheControllerRefusesFailsWithoutACallback(string upload, SDKV9TableM refused)
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            device.Refused.Add(refused);
            FentevoOperationBase operation = upload == "file" ? new FentevoOperationUploadFile(new byte[10], 165)
                : upload == "data" ? (FentevoOperationBase)new FentevoOperationWriteData(new byte[10], 100)
                : new FentevoOperationUploadFirmware(new byte[8192]);

            var op = stand.Run(id, operation);

            Assert.Equal(FentevoOperationBase.STATUS_ERROR, op.Status);
            stand.Manager.RemoveController(id);
        }

        /// <summary>
        /// 8300 bytes are padded up to 8448, the next multiple of 256, and a 256-byte page is
        /// appended to give 8704. 8192 is already a multiple, so it only gains the page.
        /// </summary>
        [Theory]
        [InlineData(8192, 8192 + 256)]
        [InlineData(8300, 8448 + 256)]
        public void SignedFirmwareIsPaddedToPagesWithAZeroSumHeaderAndAColumnSumPage(int length, int signedLength)
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            byte[] firmware = Enumerable.Range(0, length).Select(i => (byte)(i * 13)).ToArray();

            byte[] signed = stand.Controller(id).FirmwareSign(firmware, "0C:04:00:00:00:01");

            Assert.Equal(signedLength, signed.Length);
            // The first 32 bytes, read as eight UInt32 values, have to add up to zero with
            // wrap-around.
            Assert.Equal(0u, Enumerable.Range(0, 8).Aggregate(0u, (sum, i) => sum + BitConverter.ToUInt32(signed, i * 4)));
            // Bytes between the end of the firmware and the final page are 0xFF padding; for 8192
            // there are none.
            Assert.True(signed.Skip(length).Take(signedLength - 256 - length).All(b => b == 0xFF));
            // The Int32 at offset 4124 holds the signed length without the final page.
            Assert.Equal(signedLength - 256, BitConverter.ToInt32(signed, 4124));
            byte[] columns = new byte[256];
            // Byte i is added into column i mod 256, wrapping on byte overflow, with offsets 4096
            // to 4351 skipped; the final page has to equal these column sums.
            for (int i = 0; i < signedLength - 256; i++)
                if (i < 4096 || i >= 4352)
                    columns[i % 256] += signed[i];
            Assert.Equal(columns, signed.Skip(signedLength - 256));
            stand.Manager.RemoveController(id);
        }

        [Theory]
        [InlineData(ProtocolCardType.In30, 32)]
        [InlineData(ProtocolCardType.Dallas, 64)]
        public void ProtocolCardDataIsOneUserRecordAndOnlyDallasCardsCarryTheName(ProtocolCardType type, int length)
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var basic = new FentevoData();
            basic.Add("DeviceType", "7");
            // DeviceType 7 is set first, because the "not a purse" case below fails when it is
            // missing.
            stand.Ok(id, new FentevoOperationUpdateBasicSettings(basic));
            var card = new SDKV9ProtocolCard { Type = (byte)type, Serial = 5 };
            device.PresentProtocolCard(card);

            stand.Ok(id, new FentevoOperationSetProtocolCardData(new PelmeRiaProtocolCardData { Code = 0x01020304, Group = 6, Pin = 1111, LostCard = true, ValidTo = new DateTime(2027, 2, 3), Name = "Eva" }));
            var get = stand.Ok(id, new FentevoOperationGetProtocolCardData());

            byte[] record = card.Files[(int)ProtocolCardFile.CardData];
            Assert.Equal(length, record.Length);
            // Group 6 sits at offset 2 and code 0x01020304 at offsets 4 to 7 as 4, 3, 2, 1. PIN
            // 1111, which is 0x0457, sits at offsets 8 and 9 as 0x57, 0x04.
            Assert.Equal(new byte[] { 0, 0, 6, 0, 4, 3, 2, 1, 0x57, 0x04, 0, 0, 0x04 }, record.Take(13).ToArray());
            Assert.Equal((ushort)33, BitConverter.ToUInt16(record, 14));
            // ValidTo packs the year minus 2000 into bits 9 and up, the month into bits 5 to 8 and
            // the day into bits 0 to 4: 27<<9 | 2<<5 | 3 = 13891.
            Assert.Equal((ushort)(27 << 9 | 2 << 5 | 3), BitConverter.ToUInt16(record, 16));
            Assert.Equal(0x40, record[31]);
            // The name comes back only from the 64-byte Dallas record; the 32-byte In30 record
            // yields an empty name.
            Assert.Equal(type == ProtocolCardType.Dallas ? "Eva" : "", get.CardData.Name);
            stand.Manager.RemoveController(id);
        }

        /// <summary>
        /// Each failure leaves out one step: no card is presented, DeviceType 7 is never set, or
        /// the card holds a 32-byte key of ones. StartsWith lets the card error carry further text.
        /// </summary>
        [Theory]
        [InlineData("no card", "General error No card present or busy!")]
        [InlineData("not a purse", "General error Expected controller device type ElectronicPurseSetValue got OnlineController!")]
        [InlineData("other key", "General error Error executing command. Protocol card error: ")]
        public void ProtocolCardFailuresEndTheOperationWithTheirReason(string failure, string message)
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            if (failure != "not a purse")
            {
                var basic = new FentevoData();
                basic.Add("DeviceType", "7");
                stand.Ok(id, new FentevoOperationUpdateBasicSettings(basic));
            }
            if (failure != "no card")
                device.PresentProtocolCard(new SDKV9ProtocolCard { Type = (byte)ProtocolCardType.In30, Serial = 9, Key = Enumerable.Repeat((byte)1, 32).ToArray() });

            var op = stand.Run(id, new FentevoOperationGetProtocolCardData());

            Assert.Equal(FentevoOperationBase.STATUS_ERROR, op.Status);
            Assert.StartsWith(message, op.Message);
            stand.Manager.RemoveController(id);
        }

        /// <summary>
        /// The enroll operation itself ends OK, so the failure shows only as exit code -1, a single
        /// progress message and the exit message, with an empty template.
        /// </summary>
        [Theory]
        [InlineData(false, "csm_no_finger", "")]
        [InlineData(true, "csm_enroll_fingerprint_exists", "Template already in controller")]
        public void EnrollmentThatFailsReportsTheFingerErrorAndNoTemplate(bool occupied, string progressMessage, string exitMessage)
        {
            SDKV9Device device;
            int id = stand.Add(out device, parameters: p => p.Add("ControllerType", "ProPlusAPBFP"));
            // When occupied, a finger is presented and index 4, the first argument of the enroll
            // operation, already holds a 1024-byte template; otherwise no finger is presented at
            // all.
            if (occupied)
            {
                device.PresentFinger(new byte[] { 1, 2, 3 });
                device.FingerTemplates[4] = new byte[1024];
            }
            // Each callback replaces this object, so the asserts see only the final report.
            var last = new Fentevo.FentevoLib.Utils.OperationProgress();

            var op = stand.Ok(id, new FentevoOperationEnrollFinger(4, id, ControllerType.MATEO, null, p => last = p));

            Assert.Equal("", op.GetTemplate());
            Assert.Equal(-1, last.ExitCode);
            Assert.Equal(progressMessage, last.ProgressMessages.Single());
            Assert.Equal(exitMessage, last.ExitMessage);
            stand.Manager.RemoveController(id);
        }
    }
}
