using System.Collections.Generic;

namespace Fentevo.FentevoLib
{
    /// <summary>Shared configuration: the default keypad images and sounds by name.</summary>
    public static class Config
    {
        public static Dictionary<string, byte[]> DefaultKeypadImages = new Dictionary<string, byte[]>();
        public static Dictionary<string, byte[]> DefaultKeypadSounds = new Dictionary<string, byte[]>();
    }
}
