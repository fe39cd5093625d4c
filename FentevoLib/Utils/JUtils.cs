namespace Fentevo.FentevoLib.Utils
{
    public static class JUtils
    {
        /// <summary>True when every byte of data equals value (an all-0xFF record is erased memory).</summary>
        public static bool CheckAllBytes(byte[] data, byte value)
        {
            foreach (byte b in data)
            {
                if (b != value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
