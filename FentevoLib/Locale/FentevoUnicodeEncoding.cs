using System.Text;

namespace Fentevo.FentevoLib.Locale
{
    /// <summary>
    /// Text as the devices take it. GetBytes/GetString: UTF-16 little-endian, two bytes per
    /// character, as read back per 16-bit unit. GetFentevoBytes: the byte-oriented Unicode form of
    /// the older firmware, UTF-8.
    /// </summary>
    public class FentevoUnicodeEncoding : UnicodeEncoding
    {
        public FentevoUnicodeEncoding()
            : base(false, false)
        {
        }

        public byte[] GetFentevoBytes(string s)
        {
            return new UTF8Encoding(false).GetBytes(s);
        }
    }
}
