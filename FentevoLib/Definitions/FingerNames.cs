namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>The ten fingers, numbered as the terminals index them (0 left little .. 9 right little).</summary>
    public enum FingerNames
    {
        LeftLittle = 0,
        LeftRing = 1,
        LeftMiddle = 2,
        LeftIndex = 3,
        LeftThumb = 4,
        RightThumb = 5,
        RightIndex = 6,
        RightMiddle = 7,
        RightRing = 8,
        RightLittle = 9
    }
}
