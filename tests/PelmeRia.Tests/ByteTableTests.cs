using PelmeRia;
using Xunit;

namespace PelmeRia.Tests
{
    public class ByteTableTests
    {
        /// <summary>
        /// Multi-byte fields follow the table's byte order: 0x1234 is written 12 34 big endian and
        /// 34 12 little endian.
        /// </summary>
        [Theory]
        [InlineData(false, new byte[] { 0x12, 0x34, 0x01, 0x02, 0x03, 0x04, 0x30 })]
        [InlineData(true, new byte[] { 0x34, 0x12, 0x04, 0x03, 0x02, 0x01, 0x30 })]
        public void RecordIsEncodedInTableByteOrderAndDecodedBack(bool littleEndian, byte[] expected)
        {
            var table = new FentevoByteTable(littleEndian);
            table.Add("Word", new FentevoByteTableItem(0, "word", 2));
            table.Add("Long", new FentevoByteTableItem(2, "long", 4));
            // With mask 00110000 and 4, the value 3 lands as 3 << 4 = 0x30 in byte 6. That makes
            // the record 7 bytes long (offsets 0 to 6).
            table.Add("Bits", new FentevoByteTableItem(6, "byte", 1, "00110000", 4));

            table.NewRecord();
            table.SetValue("Word", 0x1234);
            table.SetValue("Long", 0x01020304u);
            table.SetValue("Bits", 3);
            byte[] record = table.GetRecord();

            Assert.Equal(expected, record);
            Assert.Equal(7, table.GetRecordSize());
            // GetValue returns each field's own type: ushort, uint and byte.
            Assert.Equal((ushort)0x1234, table.GetValue(record, "Word"));
            Assert.Equal(0x01020304u, table.GetValue(record, "Long"));
            Assert.Equal((byte)3, table.GetValue(record, "Bits"));
        }

        [Fact]
        public void MaskedFieldKeepsTheOtherBitsAndRecordsFollowTheOffset()
        {
            var table = new FentevoByteTable();
            table.Add("Bits", new FentevoByteTableItem(0, "byte", 1, "00110000", 4));
            table.Add("Data", new FentevoByteTableItem(1, "data", 2));
            byte[] buffer = { 0x81, 0, 0, 0x81, 0, 0 };

            // NextRecord moves to the second record, so with a record size of 3 all writes start
            // at offset 3 and bytes 0 to 2 stay untouched.
            table.NextRecord();
            // Only the masked bits change. 0x81 keeps its other bits, and 2 << 4 = 0x20 makes it
            // 0xA1.
            table.SetValue(ref buffer, "Bits", 2);
            table.SetValue(ref buffer, "Data", new byte[] { 7, 8 });

            Assert.Equal(new byte[] { 0x81, 0, 0, 0xA1, 7, 8 }, buffer);
            Assert.Equal(new byte[] { 0xA1, 7, 8 }, table.GetRecord(buffer));
            Assert.Equal("2", table.GetValueAsString(buffer, "Bits"));
        }
    }
}
