/// <summary>
/// Define the commercial names of Fentevo Controllers
/// </summary>
namespace PelmeRia
{
    /// <summary>
    /// Values start at 1, so the default 0 is unnamed.
    /// </summary>
    public enum CnCommercialName
    {
        POP = 1,
        REG = 2,
        REX = 3,
        RDR = 4,
        SPD = 5,
        NEO = 6,
    }
}
