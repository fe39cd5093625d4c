using System.Text;

namespace Fentevo.FentevoLib.Locale
{
    /// <summary>
    /// Text as the devices take it. GetBytes/GetString: UTF-16 little-endian, two bytes per
    /// character, as the V9-capable firmware reads it. GetFentevoBytes: the same UTF-16 in the
    /// big-endian byte order of the older V7 firmware (whose words are all big-endian), for the
    /// texts and display of a V7 controller with Unicode enabled.
    /// </summary>
    public class FentevoUnicodeEncoding : UnicodeEncoding
    {
        public FentevoUnicodeEncoding()
            : base(false, false)
        {
        }

        public byte[] GetFentevoBytes(string s)
        {
            return new UnicodeEncoding(true, false).GetBytes(s);
        }
    }
}
