/*
 * Tests FentevoByteTable, which lays named fields at byte offsets in a record and reads and writes
 * them by type, byte order and bit mask. Each test adds the fields, then starts a record with
 * NewRecord or moves on with NextRecord. It sets values and checks the bytes against values traced
 * by hand, then reads them back.
 */
using PelmeRia;
using Xunit;

namespace PelmeRia.Tests
{
    public class ByteTableTests
    {
        [Theory]
        [InlineData(false, new byte[] { 0x12, 0x34, 0x01, 0x02, 0x03, 0x04, 0x30 })]
        [InlineData(true, new byte[] { 0x34, 0x12, 0x04, 0x03, 0x02, 0x01, 0x30 })]
        public void RecordIsEncodedInTableByteOrderAndDecodedBack(bool littleEndian, byte[] expected)
        {
            var table = new FentevoByteTable(littleEndian);
            table.Add("Word", new FentevoByteTableItem(0, "word", 2));
            table.Add("Long", new FentevoByteTableItem(2, "long", 4));
            // Value 3 is shifted left 4 and kept under mask 00110000, giving 0x30, and reading
            // masks and shifts it back to 3; the record is 2 + 4 + 1 = 7 bytes.
            table.Add("Bits", new FentevoByteTableItem(6, "byte", 1, "00110000", 4));

            table.NewRecord();
            table.SetValue("Word", 0x1234);
            table.SetValue("Long", 0x01020304u);
            table.SetValue("Bits", 3);
            byte[] record = table.GetRecord();

            Assert.Equal(expected, record);
            Assert.Equal(7, table.GetRecordSize());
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

            // NextRecord moves to the second record, so the writes below land at offset 3 and the
            // first three bytes keep their values.
            table.NextRecord();
            table.SetValue(ref buffer, "Bits", 2);
            table.SetValue(ref buffer, "Data", new byte[] { 7, 8 });

            // 2 shifted left 4 is 0x20, and the bits of 0x81 outside the mask are kept, so the
            // byte becomes 0xA1.
            Assert.Equal(new byte[] { 0x81, 0, 0, 0xA1, 7, 8 }, buffer);
            Assert.Equal(new byte[] { 0xA1, 7, 8 }, table.GetRecord(buffer));
            Assert.Equal("2", table.GetValueAsString(buffer, "Bits"));
        }

        [Fact]
        public void TextAndLeftShiftedBitsAreReadBackAsWritten()
        {
            var table = new FentevoByteTable();
            table.Add("Text", new FentevoByteTableItem(0, "string", 3));
            // A negative shift moves right: 0x0C shifted 2 right is 0x03 under mask 00000011, and
            // reading shifts it left again to 0x0C.
            table.Add("Bits", new FentevoByteTableItem(3, "byte", 1, "00000011", -2));

            table.NewRecord();
            table.SetValue("Text", "abc");
            table.SetValue("Bits", 0x0C);
            byte[] record = table.GetRecord();

            Assert.Equal(new byte[] { 0x61, 0x62, 0x63, 0x03 }, record);
            Assert.Equal("abc", table.GetValue(record, "Text"));
            Assert.Equal((byte)0x0C, table.GetValue(record, "Bits"));
        }

        [Fact]
        public void ValueThatCannotBeWrittenIsRefused()
        {
            var table = new FentevoByteTable(4);
            table.Add("Word", new FentevoByteTableItem(0, "word", 2));
            table.Add("Data", new FentevoByteTableItem(2, "data", 2));

            table.NewRecord();
            Assert.Throws<FentevoExceptionBadData>(() => table.SetValue("Word", "ten"));
            Assert.Throws<FentevoExceptionBadData>(() => table.SetValue("Data", new byte[] { 1, 2, 3 }));
            // Both refused writes leave the affected count at zero.
            Assert.Equal(0, table.GetLastAffected());
        }

        [Fact]
        public void BitsSetAcrossTwoBytesFromAnOffsetAreReadBackByGetBits()
        {
            byte[] data = new byte[3];

            FentevoByteTable.SetBits(ref data, 5, 6, 0x2D);

            // Bits are counted from the top of byte 0: 0x2D is 101101, so the last three bits of
            // the first byte take 101 (0x05) and the top three bits of the second take 101 (0xA0).
            Assert.Equal(new byte[] { 0x05, 0xA0, 0x00 }, data);
            Assert.Equal(0x2D, FentevoByteTable.GetBits(data, 5, 6));
        }
    }
}
