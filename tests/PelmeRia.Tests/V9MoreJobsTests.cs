/*
 * Runs the V9 operations that move bulk data or need particular hardware or firmware, using the
 * same V9Stand pattern as V9JobsTests. Results are checked in the device's raw tables, in settings
 * read back, in progress callbacks and in direct reads through stand.Controller(id). The helpers
 * build repeatable byte contents and controllers set up for protocol cards (DeviceType 7) or for
 * fingerprints (ControllerType ProPlusAPBFP).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;
using FentevoSDKV9;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>Uploads, protocol cards, fingerprints, screen keypad, sensors, keys and card rules on the V9 stand-in.</summary>
    [Collection("V9")]
    public class V9MoreJobsTests
    {
        private readonly V9Stand stand;

        public V9MoreJobsTests(V9Stand stand)
        {
            this.stand = stand;
        }

        /// <summary>
        /// Byte i is (i * 7 + seed) cut to a byte, so seed 3 gives 3, 10, 17 and onward; equal
        /// arguments always give equal contents.
        /// </summary>
        private static byte[] Pattern(int length, int seed)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        [Fact]
        public void UploadFirmwareReportsProgressAndTheDeviceRunsTheSignedImage()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            byte[] firmware = Pattern(8192 + 100, 3);
            // Bytes 4110 and 4111 are set to 8 and 5, and the device reports version 9.8.5 after
            // the upload.
            firmware[4110] = 8;
            firmware[4111] = 5;
            var progress = new List<Tuple<int, int, string>>();
            // Each report keeps its progress, exit code and latest message.
            OperationProgress.OnProgress onProgress = p => progress.Add(Tuple.Create(p.Progress, p.ExitCode, p.ProgressMessages.Last()));

            stand.Ok(id, new FentevoOperationUploadFirmware(firmware, 1, false, 0, onProgress));

            var controller = stand.Controller(id);
            byte[] signed = controller.FirmwareSign(firmware, "0C:04:00:00:00:01");
            // The 8292-byte image, signed for the device's MAC address, is 8192 + 256 + 256 = 8704
            // bytes, and that exact form is what the upload table holds.
            Assert.Equal(8192 + 256 + 256, signed.Length);
            Assert.Equal(signed, controller.MemoryRead(SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD, 0, signed.Length));
            Assert.True(progress.Count > 30);
            // Many reports arrive, the last being 100 with exit 0 and FIRMWAREUPLOAD_OK.
            Assert.Equal(Tuple.Create(100, 0, "FIRMWAREUPLOAD_OK"), progress.Last());
            var application = stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings;
            Assert.Equal(new[] { "9", "8", "5" }, new[] { application.Get("VersionMajor"), application.Get("VersionMinor"), application.Get("BuildVersion") });
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void UploadFileIsHeldByTheDeviceAndReadBack()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            byte[] sound = Pattern(600, 1);
            string last = null;

            stand.Ok(id, new FentevoOperationUploadFile(sound, 140, false, 0, p => last = p.ExitCode + " " + string.Join(",", p.ProgressMessages)));

            // Table 140 holds the uploaded bytes unchanged.
            Assert.Equal(sound, stand.Controller(id).MemoryRead((SDKV9TableM)140, 0, sound.Length));
            // The last callback carries exit 0 and both messages in order.
            Assert.Equal("0 FILE_UPLOAD_IN_PROGRESS,FILE_UPLOAD_OK", last);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void WriteDataAndWriteMemoryWriteTheSetupMemoryAndAreReadBack()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            byte[] data = Pattern(300, 9);
            byte[] memory = Pattern(40, 2);
            int exit = -1;

            stand.Ok(id, new FentevoOperationWriteData(data, 100, false, 0, p => exit = p.ExitCode));
            stand.Ok(id, new FentevoOperationWriteMemory(memory, 600));

            var controller = stand.Controller(id);
            // Both writes land in EEPROM at the offsets given. The 300 bytes from 100 end at 400,
            // before the 40 bytes at 600, so neither overwrites the other.
            Assert.Equal(data, controller.MemoryRead(SDKV9TableM.EEPROM, 100, data.Length));
            Assert.Equal(memory, controller.MemoryRead(SDKV9TableM.EEPROM, 600, memory.Length));
            Assert.Equal(0, exit);
            stand.Manager.RemoveController(id);
        }

        /// <summary>
        /// Adds a controller, with optional extra parameters, and switches it to DeviceType 7 for
        /// the protocol card jobs.
        /// </summary>
        private int PurseController(out SDKV9Device device, Action<FentevoData> parameters = null)
        {
            int id = stand.Add(out device, parameters: parameters);
            stand.Ok(id, new FentevoOperationUpdateBasicSettings(V9Stand.Pairs("DeviceType", "7")));
            return id;
        }

        [Fact]
        public void ProtocolCardDataIsWrittenAndReadBackWithItsStatus()
        {
            SDKV9Device device;
            int id = PurseController(out device);
            device.PresentProtocolCard(new SDKV9ProtocolCard { Type = (byte)ProtocolCardType.In30, Serial = 0x1122334455 });
            var data = new PelmeRiaProtocolCardData { Code = 4711, Group = 3, Pin = 9876, LostCard = true, ValidTo = new DateTime(2027, 6, 30), Value = 250 };

            // The card presented above is the one written and then read.
            var set = stand.Ok(id, new FentevoOperationSetProtocolCardData(data));
            var get = stand.Ok(id, new FentevoOperationGetProtocolCardData());

            // Set reports ProtocolCardError.Ok; Get returns the card's serial, type and presence
            // along with the written values.
            Assert.Equal(ProtocolCardError.Ok, set.Settings.ErrorCode);
            Assert.Equal(0x1122334455ul, get.Settings.CardSerial);
            Assert.Equal(ProtocolCardType.In30, get.Settings.CardType);
            Assert.True(get.Settings.IsCardPresent);
            // Boxed values compare by type too, so the expected ones are written as uint and
            // ushort to match.
            Assert.Equal(new object[] { 4711u, (ushort)3, 9876u, true, new DateTime(2027, 6, 30), (ushort)250 },
                new object[] { get.CardData.Code, get.CardData.Group, get.CardData.Pin, get.CardData.LostCard, get.CardData.ValidTo, get.CardData.Value });
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void RecoverProtocolCardFindsTheOldAndContentKeysAndRewritesTheCard()
        {
            SDKV9Device device;
            byte[] current = Enumerable.Repeat((byte)0x33, 32).ToArray(), old = Enumerable.Repeat((byte)0x44, 32).ToArray(), content = Enumerable.Repeat((byte)0x55, 32).ToArray();
            int id = PurseController(out device, p => p.Add("Key3PROCurrent", current));
            byte[] file = new byte[32];
            // The card's code is taken from File1 as a UInt32 at byte 4.
            BitConverter.GetBytes(987654u).CopyTo(file, 4);
            var card = new SDKV9ProtocolCard { Type = (byte)ProtocolCardType.In30, Serial = 77, Key = old, ContentKey = content };
            card.Files[(int)ProtocolCardFile.File1] = file;
            device.PresentProtocolCard(card);

            // The candidate keys include one of 0x66 bytes besides the card's old and content
            // keys.
            var op = stand.Ok(id, new FentevoOperationRecoverProtocolCard(new List<byte[]> { Enumerable.Repeat((byte)0x66, 32).ToArray(), old, content }));

            Assert.Equal(987654u, op.CardData.Code);
            // After recovery the content key is all zero, and File1 is written back unchanged.
            Assert.Equal(new byte[32], card.ContentKey);
            Assert.Equal(file, card.Files[(int)ProtocolCardFile.File1]);
            var settings = stand.Ok(id, new FentevoOperationGetSettings()).Settings;
            // The controller ends at DeviceType 4, with the configured current key at the start of
            // the Keys table.
            Assert.Equal("4", settings.Get("DeviceType"));
            Assert.Equal(current, device.TableBytes((int)SDKV9TableM.Keys).Take(32).ToArray());
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void ProtocolCardKeyChangeIsSetAndResetToTheConfiguredValue()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            stand.Ok(id, new FentevoOperationSetProtocolCardKeyChange(true));
            // Reset returns the flag to the configured value, which is 0 for this controller.
            Assert.Equal("1", stand.Ok(id, new FentevoOperationGetSettings()).Settings.Get("FlagsChange3ProKeyOnCard"));
            stand.Ok(id, new FentevoOperationResetProtocolCardKeyChange());
            Assert.Equal("0", stand.Ok(id, new FentevoOperationGetSettings()).Settings.Get("FlagsChange3ProKeyOnCard"));
            stand.Manager.RemoveController(id);
        }

        private int FingerController(out SDKV9Device device)
        {
            // ControllerType ProPlusAPBFP gives a controller the fingerprint jobs; RegisH further
            // down refuses them.
            return stand.Add(out device, parameters: p => p.Add("ControllerType", "ProPlusAPBFP"));
        }

        [Fact]
        public void EnrollFingerReturnsTheTemplateAndImageAndFreesTheSlot()
        {
            SDKV9Device device;
            int id = FingerController(out device);
            byte[] finger = Pattern(1024, 5);
            device.PresentFinger(finger);
            var progress = new List<string>();

            var op = stand.Ok(id, new FentevoOperationEnrollFinger(5, id, ControllerType.RIO4N, null, p => progress.Add(p.Progress + " " + p.ExitCode + " " + string.Join(",", p.ProgressMessages))));

            // The template is the Base64 text of the presented finger bytes, and the image is 152
            // pixels wide.
            Assert.Equal(Convert.ToBase64String(finger), op.GetTemplate());
            Assert.Equal(FingerTemplateType.Raw, op.GetTemplateType());
            Assert.Equal(152, op.GetImage().Width);
            Assert.Equal("100 0 csm_enroll_fingerprint_finished", progress.Last());
            // Enrolment leaves no template stored on the device.
            Assert.Empty(device.FingerTemplates);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SaveFingerTemplateIsReadBackAndDeleteRemovesIt()
        {
            SDKV9Device device;
            int id = FingerController(out device);
            string template = Convert.ToBase64String(Pattern(1024, 11));

            stand.Ok(id, new FentevoOperationSaveFingerTemplate(6, id, template, ControllerType.RIO4N));
            stand.Ok(id, new FentevoOperationSaveFingerTemplate(9, id, template, ControllerType.RIO4N));
            // Templates are saved at 6 and 9; reading position 6 gives the same Base64 text.
            Assert.Equal(template, stand.Controller(id).ReadFingerTemplate(6));

            stand.Ok(id, new FentevoOperationDeleteFingerTemplate(6, id, false, ControllerType.RIO4N));
            Assert.Equal(new uint[] { 9 }, device.FingerTemplates.Keys.ToArray());
            // With true, every template is deleted, whatever position is given.
            stand.Ok(id, new FentevoOperationDeleteFingerTemplate(0, id, true, ControllerType.RIO4N));
            Assert.Empty(device.FingerTemplates);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SaveMultipleFingersTemplatesSavesEachAtItsPosition()
        {
            SDKV9Device device;
            int id = FingerController(out device);
            var templates = new List<string> { Convert.ToBase64String(Pattern(1024, 1)), Convert.ToBase64String(Pattern(1024, 2)) };
            var progress = new List<int>();

            var op = stand.Ok(id, new FentevoOperationSaveMultipleFingersTemplates(new List<int> { 7, 8 }, id, templates, ControllerType.Virdi, p => progress.Add(p.Progress)));

            Assert.Equal(Pattern(1024, 1), device.FingerTemplates[7]);
            Assert.Equal(Pattern(1024, 2), device.FingerTemplates[8]);
            // For two templates, progress goes 0, 50, 100 and a closing 100.
            Assert.Equal(new[] { 0, 50, 100, 100 }, progress);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void ControllersWithoutTheJobAnswerAsTheirCodeSays()
        {
            SDKV9Device device;
            // Minor 7 and build 20 put the firmware below 9.7.33, and RegisH is not a fingerprint
            // type.
            int id = stand.Add(out device, minor: 7, build: 20, parameters: p => p.Add("ControllerType", "RegisH"));
            device.PresentFinger(Pattern(1024, 5));
            var messages = new List<string>();
            int exit = 0;

            var enroll = stand.Ok(id, new FentevoOperationEnrollFinger(1, id, ControllerType.RIO4N, null, p => { messages.AddRange(p.ProgressMessages); exit = p.ExitCode; }));
            var notOffered = stand.Ok(id, new FentevoOperationEnrollFinger(1, id, ControllerType.RegisH, null));
            var key = stand.Run(id, new FentevoOperationSetCommCryptoKey(new byte[16]));

            // Asked as RIO4N, the enrolment still runs but gives an empty template, exit code -1
            // and one message naming the controller. Asked as RegisH, it gives a null template.
            Assert.Equal("", enroll.GetTemplate());
            Assert.Equal(-1, exit);
            Assert.Equal("Controller c" + id + "(" + ControllerType.RegisH + ") is not fingerprint device.", messages.Single());
            Assert.Null(notOffered.GetTemplate());
            Assert.Equal(FentevoOperationBase.STATUS_ERROR, key.Status);
            // SetCommCryptoKey checks the firmware version and is refused with this message.
            Assert.Equal("General error SetCommCryptoKey is not supported on firmware version < 9.7.33!", key.Message);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SetScrKeypadSendsButtonsNetworkColoursAndTheDefaultImagesAndSounds()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var buttons = new List<PelmeRiaScrKeypadButton>
            {
                new PelmeRiaScrKeypadButton { Id = 1, ButtonType = 4, KeyCode = 3, PosX = 10, PosY = 20, LenX = 100, LenY = 40 },
                new PelmeRiaScrKeypadButton { Id = 2, ButtonType = 4, KeyCode = 4, PosX = 10, PosY = 70, LenX = 100, LenY = 40 }
            };

            stand.Ok(id, new FentevoOperationSetScrKeypad(ScreenResoluton.R480x272, buttons, new Dictionary<int, int> { { 1, 5 } }, null, null,
                new List<string> { "127.0.0.7" }, 5000, 0x112233, 0x00FF00, 0xA0A0A0, true));

            byte[] keypad = device.TableBytes((int)SDKV9TableM.ScreenKeypad);
            // Each button takes 48 bytes. Byte 22 of button 1 carries the 5 given for id 1 in the
            // dictionary, while button 2, without an entry, has 24.
            Assert.Equal(2 * 48, keypad.Length);
            Assert.Equal(new byte[] { 5, 24 }, new[] { keypad[22], keypad[48 + 22] });
            var net = stand.Ok(id, new FentevoOperationGetNetSettings()).Settings;
            Assert.Equal("127.0.0.7", net.Get("IPV4StreamAddress1"));
            Assert.Equal("5000", net.Get("IPV4StreamNetPort"));
            Assert.Equal("1", stand.Ok(id, new FentevoOperationGetSettings()).Settings.Get("FlagsTransparentDisplay"));
            // ColorsHighlight comes back as the decimal text of 0x112233, that is 17 * 65536 + 34
            // * 256 + 51 = 1122867.
            Assert.Equal(0x112233.ToString(), stand.Controller(id).GetColorSettings().Get("ColorsHighlight"));
            // Default images go to tables 160 and 177 and the default sound to 135, while table
            // 176 stays empty.
            Assert.Equal(Config.DefaultKeypadImages["back_h_h.jig"], device.TableBytes(160));
            Assert.Equal(Config.DefaultKeypadImages["RegisH_V_130x105PRAZNO.jig"], device.TableBytes(177));
            Assert.Empty(device.TableBytes(176));
            Assert.Equal(Config.DefaultKeypadSounds["ok3x.raw"], device.TableBytes(135));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void ResetScrKeypadRestoresTheDefaultKeypad()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            stand.Ok(id, new FentevoOperationResetScrKeypad());

            // After the reset, KeypadModel reads 1 and KeypadChanged 9, AutumnDLS and the
            // transparent display flag read 0, and table 128 holds the default error sound.
            var settings = stand.Ok(id, new FentevoOperationGetSettings()).Settings;
            Assert.Equal("1", settings.Get("KeypadModel"));
            Assert.Equal("9", settings.Get("KeypadChanged"));
            Assert.Equal("0", settings.Get("AutumnDLS"));
            Assert.Equal("0", settings.Get("FlagsTransparentDisplay"));
            Assert.Equal(Config.DefaultKeypadSounds["error.raw"], device.TableBytes(128));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SensorDataAndCurrentValuesComeFromTheMeasurements()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            device.Measure((int)MeasuringQuantities.Temperature, 215);
            device.Measure((int)MeasuringQuantities.Humidity, 40);

            // Current values come back as text per quantity; the stored data for Temperature and
            // for GasLevel are read separately.
            var current = stand.Ok(id, new FentevoOperationGetSensorCurrentData()).SensorValues;
            var data = stand.Ok(id, new FentevoOperationGetSensorData(MeasuringQuantities.Temperature, 0)).SensorData;
            var none = stand.Ok(id, new FentevoOperationGetSensorData(MeasuringQuantities.GasLevel, 0)).SensorData;

            Assert.Equal(new[] { "215", "40" }, new[] { current.Get("Temperature"), current.Get("Humidity") });
            Assert.Equal(MeasuringQuantities.Temperature, data.TableName);
            // One measurement of 215 makes it both minimum and maximum. The interval is 15, and
            // the single slot's time lies within 15 minutes before the device clock.
            Assert.Equal(new[] { 215, 215, 15 }, new[] { data.MinValue, data.MaxValue, (int)data.MeasurementInterval });
            var slot = data.Measurements.Single();
            Assert.Equal(215, slot.Value);
            Assert.InRange((device.Now - slot.Key).TotalMinutes, 0, 15);
            // GasLevel was never measured, so it has no slots.
            Assert.Empty(none.Measurements);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void CardValidDateIsWrittenIntoTheUserRecordOfAKnownCardOnlyAndKeyManagerStatusChangesNothing()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            stand.Ok(id, V9Stand.Data());
            byte[] before = device.TableBytes((int)SDKV9TableM.Users);

            // GetKeyManagerStatus only reads, and the Users table is unchanged.
            stand.Ok(id, new FentevoOperationGetKeyManagerStatus());
            Assert.Equal(before, device.TableBytes((int)SDKV9TableM.Users));
            stand.Ok(id, new FentevoOperationSetCardValidDate("1001", new DateTime(2026, 1, 31)));

            byte[] users = device.TableBytes((int)SDKV9TableM.Users);
            // 31 January 2026 is packed as 26 << 9 | 1 << 5 | 31 = 13312 + 32 + 31 = 13375, at
            // byte 16 of card 1001's record at offset 0. Card 2002's record at 32 keeps its own
            // date.
            Assert.Equal((ushort)(26 << 9 | 1 << 5 | 31), BitConverter.ToUInt16(users, 16));
            Assert.Equal(BitConverter.ToUInt16(before, 32 + 16), BitConverter.ToUInt16(users, 32 + 16));

            // An unknown card is refused with its number in the message and leaves the Users table
            // untouched.
            var missing = stand.Run(id, new FentevoOperationSetCardValidDate("4711", new DateTime(2026, 1, 31)));
            Assert.Equal(FentevoOperationBase.STATUS_ERROR, missing.Status);
            Assert.Equal("General error User card 4711 is missing.", missing.Message);
            Assert.Equal(users, device.TableBytes((int)SDKV9TableM.Users));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SetCommCryptoKeyMakesTheDeviceTalkOnlyWithTheNewKey()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            byte[] key = Enumerable.Repeat((byte)0x5A, 16).ToArray();

            var set = stand.Ok(id, new FentevoOperationSetCommCryptoKey(key));
            // The controller still talks with the old key, so the next read fails.
            var old = stand.Run(id, new FentevoOperationGetApplicationSettings(), 5000);

            Assert.Equal(FentevoOperationBase.STATUS_ERROR, old.Status);
            stand.Manager.RemoveController(id);
            FentevoData parameters = V9Stand.Parameters("127.0.0.1", (ushort)id, 1);
            parameters.Add("KeyV9Current", key);
            // Added back under the same id with the new key in KeyV9Current, the controller
            // reaches the device again.
            stand.Manager.AddController(id, "V9", parameters);
            Assert.Equal("3H4", stand.Ok(id, new FentevoOperationGetSettings()).Settings.Get("Model").TrimEnd('\0'));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void AntiPassBackAndAlternativeActionAreWrittenIntoTheUserRecords()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            stand.Ok(id, V9Stand.Data());

            stand.Ok(id, new FentevoOperationSetGlobalAntiPassBackDirection(new List<string> { "1001", "2002" }, 2));
            stand.Ok(id, new FentevoOperationSetAlternativeActionState(new List<string> { "2002" }, true));
            var missing = stand.Run(id, new FentevoOperationSetGlobalAntiPassBackDirection(new List<string> { "3003" }, 1));

            byte[] users = device.TableBytes((int)SDKV9TableM.Users);
            // The direction 2 sits in the low two bits of byte 12 of both records, and the missing
            // card 3003 is refused.
            Assert.Equal(new[] { 2, 2 }, new[] { users[12] & 0x03, users[32 + 12] & 0x03 });
            // The alternative action bit 0x20 of byte 13 is set only in card 2002's record at
            // offset 32.
            Assert.Equal(new[] { 0, 0x20 }, new[] { users[13] & 0x20, users[32 + 13] & 0x20 });
            Assert.Equal(FentevoOperationBase.STATUS_ERROR, missing.Status);
            Assert.Equal("General error User card 3003 is missing.", missing.Message);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void AccessToVisitorCardCopiesTheGroupAndValidityAndMarksTheSourceLost()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var data = V9Stand.Data();
            // A different reader for the second user makes the two records' group fields at byte 2
            // differ before the copy.
            data.Users[1].Intervals[0].Reader = 2;
            stand.Ok(id, data);
            byte[] before = device.TableBytes((int)SDKV9TableM.Users);
            Assert.NotEqual(BitConverter.ToUInt16(before, 2), BitConverter.ToUInt16(before, 32 + 2));
            int exit = -1;

            stand.Ok(id, new FentevoOperationSetAccessToVisitorCard("2002", "1001", null, null, new DateTime(2026, 6, 30), true, p => exit = p.ExitCode));

            byte[] users = device.TableBytes((int)SDKV9TableM.Users);
            // Card 1001's record now has card 2002's group field.
            Assert.Equal(BitConverter.ToUInt16(users, 32 + 2), BitConverter.ToUInt16(users, 2));
            // Its valid date is now 30 June 2026: 26 << 9 | 6 << 5 | 30 = 13312 + 192 + 30 =
            // 13534.
            Assert.Equal((ushort)(26 << 9 | 6 << 5 | 30), BitConverter.ToUInt16(users, 16));
            // Bit 0x04 of byte 12 in card 2002's record marks the source card lost.
            Assert.Equal(0x04, users[32 + 12] & 0x04);
            Assert.Equal(0, exit);
            stand.Manager.RemoveController(id);
        }
    }
}
