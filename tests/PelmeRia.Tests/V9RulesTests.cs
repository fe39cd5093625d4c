/*
 * Drives a simulated V9 device through the shared stand, then checks the raw table bytes it holds
 * after access data is sent and the events read back from it. Each test adds its own controller
 * and runs operations through the manager. It then reads tables straight off the device and
 * removes its controller at the end, so the shared manager does not keep it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FentevoSDKV9;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>The table encodings of access data and the decoding of events.</summary>
    [Collection("V9")]
    public class V9RulesTests
    {
        /// <summary>
        /// One stand shared by every test in the V9 collection, passed in by xUnit.
        /// </summary>
        private readonly V9Stand stand;

        public V9RulesTests(V9Stand stand)
        {
            this.stand = stand;
        }

        [Fact]
        public void UserRecordsAreSortedByMaskedCardWithFlagsDatesAndNames()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var idLength = new FentevoData();
            idLength.Add("IdLng", "3");
            // Cards are cut to three bytes for this test only, where the stand's default is four;
            // the setting is sent before the data so the masking applies to it.
            stand.Ok(id, new FentevoOperationUpdateBasicSettings(idLength));
            var op = V9Stand.Data();
            op.Users[0].CardID = "16777221";   // 0x1000005: only 5 fits three bytes
            op.Users[0].LostCard = true;
            op.Users[1].CardID = "3";

            stand.Ok(id, op);

            byte[] users = device.TableBytes((int)SDKV9TableM.Users);
            // User records are 32 bytes with the card at offset 4; 16777221 masks to 5 and sorts
            // after 3, so the lost user that carries the PIN lands second.
            Assert.Equal(new uint[] { 3, 5 }, new[] { BitConverter.ToUInt32(users, 4), BitConverter.ToUInt32(users, 32 + 4) });
            // The PIN 1234 of the former card 2002 user sits at offset 8 of that second record.
            Assert.Equal(1234u, BitConverter.ToUInt32(users, 32 + 8));
            // Bit 0x04 of byte 12 follows LostCard: it is set in the second record and clear in
            // the first.
            Assert.Equal(0x04, users[32 + 12] & 0x04);
            Assert.Equal(0, users[12] & 0x04);
            Assert.Equal((int)UserIDType.Rf, users[13] & 0x0F);
            // Validity end 2030-12-31 packs as the year since 2000 shifted by 9, the month shifted
            // by 5, then the day: 15360 + 384 + 31 = 15775.
            Assert.Equal((ushort)(30 << 9 | 12 << 5 | 31), BitConverter.ToUInt16(users, 16));
            Assert.Equal((ushort)33, BitConverter.ToUInt16(users, 14));
            // Both records carry the same value at offset 2.
            Assert.Equal(BitConverter.ToUInt16(users, 2), BitConverter.ToUInt16(users, 32 + 2));
            byte[] names = device.TableBytes((int)SDKV9TableM.Names);
            // Name records are 64 bytes of UTF-16, and 20 bytes is nine characters plus a
            // terminator; User 1001 comes first because names follow the sorted card order.
            Assert.Equal("User 1001\0", Encoding.Unicode.GetString(names, 0, 20));
            Assert.Equal("User 2002\0", Encoding.Unicode.GetString(names, 64, 20));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void IntervalRecordsPackTimesDaysAndMidnightAndStructuresPointAtThem()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var op = V9Stand.Data();
            var interval = op.Intervals.Values.Single();
            // Moving To to the next day's midnight and setting Holiday exercise the end-of-day and
            // holiday encodings.
            interval.To = new DateTime(2000, 1, 2);
            interval.Holiday = true;

            stand.Ok(id, op);

            byte[] times = device.TableBytes((int)SDKV9TableM.TimeZoneData);
            // Two 16-byte records: the first is left zero and the second holds the only interval.
            Assert.Equal(32, times.Length);
            Assert.True(times.Take(16).All(b => b == 0));
            Assert.Equal((ushort)33, BitConverter.ToUInt16(times, 16));
            Assert.Equal((ushort)51233, BitConverter.ToUInt16(times, 18));
            // Times keep the hour in the high byte and the minutes in the low byte, so 08:00 is
            // 0x0800, and the next day's midnight becomes 24:00, which is 0x1800.
            Assert.Equal((ushort)0x0800, BitConverter.ToUInt16(times, 20));
            Assert.Equal((ushort)0x1800, BitConverter.ToUInt16(times, 22));
            Assert.Equal(0xF9, times[24]);
            byte[] structure = device.TableBytes((int)SDKV9TableM.Struct);
            // The structure and group tables are checked byte for byte against this
            // single-interval setup.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 1, 1, 1, 1, 0, 0 }, structure.Take(10).ToArray());
            Assert.Equal(new byte[] { 1, 0 }, device.TableBytes((int)SDKV9TableM.SGrpRecord));
            Assert.Equal(1 + 6, device.TableBytes((int)SDKV9TableM.SystemSetup)[19]);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void EventsAreDecodedFromTheirRecordsAndComeOnce()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            DateTime now = DateTime.Now;
            // A fixed 13:17:31 on today's date is set on the device so the decoded event time can
            // be compared exactly.
            DateTime odd = new DateTime(now.Year, now.Month, now.Day, 13, 17, 31);
            stand.Ok(id, new FentevoOperationSetTime(odd));
            // Reader 5, card 0xABCDEF01, key 7.
            device.PresentCard(5, 0xABCDEF01, 7);

            var first = stand.Ok(id, new FentevoOperationGetEvents()).Events;
            // A second read right after the first shows that events already fetched are not
            // returned again.
            var second = stand.Ok(id, new FentevoOperationGetEvents()).Events;
            device.PresentCard(6, 12);
            var third = stand.Ok(id, new FentevoOperationGetEvents()).Events;

            var e = first.Single();
            Assert.Equal(odd, e.Time);
            Assert.Equal(5, e.Reader);
            // The card comes back as a decimal string: 0xABCDEF01 is 2882400001.
            Assert.Equal("2882400001", e.UserToken);
            Assert.Equal(7, e.Key);
            Assert.Equal(1, e.CardIdType);
            Assert.Equal(SDKV9Device.EventRefused, e.EventId);
            Assert.Empty(second);
            // Only the card presented after the second read appears in the third.
            Assert.Equal("12", third.Single().UserToken);
            stand.Manager.RemoveController(id);
        }
    }
}
