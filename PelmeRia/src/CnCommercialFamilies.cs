/*
 * Single-letter commercial family codes numbered 1 to 8. Zero has no name.
 */
namespace PelmeRia
{
    public enum CnCommercialFamilies
    {
        A = 1,
        B = 2,
        C = 3,
        S = 4,
        E = 5,
        K = 6,
        O = 7,
        H = 8,
    }
}
