using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.FentevoLib
{
    /// <summary>
    /// Shared configuration: the default keypad images and sounds by the names the device catalogue
    /// looks them up under. The shipped defaults are plain placeholders made here: each image a
    /// small 8x8 24-bit bitmap in a colour of its own, each sound a tenth of a second of an 8 kHz
    /// 8-bit tone in a pitch of its own.
    /// </summary>
    public static class Config
    {
        public static Dictionary<string, byte[]> DefaultKeypadImages = ImageNames().ToDictionary(n => n, Bitmap);
        public static Dictionary<string, byte[]> DefaultKeypadSounds = new[] { "error.raw", "ok.raw", "click.raw", "ring.raw", "warning.raw", "alarm.raw", "beep.raw", "ok3x.raw" }
            .Select((n, i) => new { n, i }).ToDictionary(s => s.n, s => Tone(400 + 100 * s.i));

        private static IEnumerable<string> ImageNames()
        {
            var sets = new[] { "RegisH_H_154x78", "RegisH_V_130x105", "RegisM_H_258x129", "RegisM_V_232x176", "Regis3T3_H_258x124", "Regis3T3_V_216x176", "Regis3T4_H_332x155", "Regis3T4_V_292x228" };
            var labels = new[] { "POSLOVNO", "PRIVATNO", "IZREDNO", "INFO", "URA", "PREKLICI", "PRAZNO" };
            return sets.SelectMany(s => labels.Select(l => s + l))
                .Concat(new[] { "RegisH_Fentevo130x28", "RegisM_Fentevo192x48", "Regis3T3_Fentevo192x48", "Regis3T4_Fentevo192x58" })
                .Concat(new[] { "s", "h", "t", "tb" }.SelectMany(s => new[] { "back_" + s + "_h", "back_" + s + "_v" }))
                .Concat(new[] { "h", "m", "t", "tb" }.SelectMany(s => new[] { "br_" + s, "bg_" + s, "bb_" + s }))
                .Concat(new[] { "m", "t", "tb" }.SelectMany(s => new[] { "tg_" + s, "to_" + s, "td_" + s }))
                .Select(n => n + ".jig");
        }

        private static byte[] Bitmap(string name)
        {
            const int side = 8, header = 54, size = header + side * side * 3;
            byte[] bmp = new byte[size];
            int colour = name.Aggregate(17, (h, c) => h * 31 + c) & 0xFFFFFF;
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(size).CopyTo(bmp, 2);
            BitConverter.GetBytes(header).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(side).CopyTo(bmp, 18);
            BitConverter.GetBytes(side).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            BitConverter.GetBytes(side * side * 3).CopyTo(bmp, 34);
            for (int i = header; i < size; i += 3)
            {
                bmp[i] = (byte)colour;
                bmp[i + 1] = (byte)(colour >> 8);
                bmp[i + 2] = (byte)(colour >> 16);
            }
            return bmp;
        }

        private static byte[] Tone(int hertz)
        {
            const int rate = 8000;
            return Enumerable.Range(0, rate / 10).Select(i => (byte)(128 + 100 * Math.Sin(2 * Math.PI * hertz * i / rate))).ToArray();
        }
    }
}
