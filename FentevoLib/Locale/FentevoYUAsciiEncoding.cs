using System.Text;

namespace Fentevo.FentevoLib.Locale
{
    /// <summary>
    /// 7-bit ASCII with the Yugoslav (YUSCII) letters in place of the ASCII signs they replace:
    /// Ž @, Š [, Đ \, Ć ], Č ^, ž `, š {, đ |, ć }, č ~. Other characters outside ASCII become '?'.
    /// </summary>
    public class FentevoYUAsciiEncoding
    {
        private const string YULetters = "ŽŠĐĆČžšđćč";
        private const string YUCodes = "@[\\]^`{|}~";

        public byte[] GetBytesChangeYU(string s)
        {
            StringBuilder changed = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                int yu = YULetters.IndexOf(c);
                changed.Append(yu >= 0 ? YUCodes[yu] : c);
            }
            return Encoding.ASCII.GetBytes(changed.ToString());
        }
    }
}
