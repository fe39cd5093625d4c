/*
 * Checks FentevoData lookups. Get with a default falls back both for a missing key and for a key
 * added with null. Get with true gives null for a missing key. Get with only the key throws
 * FentevoException with a fixed message.
 */
using PelmeRia;
using Xunit;

namespace PelmeRia.Tests
{
    public class DataTests
    {
        [Fact]
        public void GetReturnsValueDefaultNullOrThrows()
        {
            var data = new FentevoData();
            data.Add("Port", "1000");
            data.Add("Empty", (string)null);

            Assert.Equal("1000", data.Get("Port", "2000"));
            Assert.Equal("2000", data.Get("Missing", "2000"));
            Assert.Equal("2000", data.Get("Empty", "2000"));
            Assert.Null(data.Get("Missing", true));
            var ex = Assert.Throws<FentevoException>(() => data.Get("Missing"));
            Assert.Equal("Key Missing is not present in FentevoData", ex.Message);
        }

        [Fact]
        public void GetBytesDecodesWhatAddStoredOrGivesDefault()
        {
            var data = new FentevoData();
            data.Add("Key", new byte[] { 1, 2, 255 });
            data.Add("NoKey", (byte[])null);
            var fallback = new byte[] { 9 };

            // Stored bytes come back as text from the one-argument Get, and as the same three
            // bytes from the byte[] overload.
            Assert.Equal("AQL/", data.Get("Key"));
            Assert.Equal(new byte[] { 1, 2, 255 }, data.Get("Key", fallback));
            Assert.Same(fallback, data.Get("NoKey", fallback));
            Assert.Same(fallback, data.Get("Missing", fallback));
        }
    }
}
