/*
 * Declares an empty internal class; warning 1591, for missing XML documentation comments, is
 * switched off around it.
 */
namespace PelmeRia.Controllers.FaceAPI
{
    #pragma warning disable 1591
    internal class FS300Constants
    {
    }
    #pragma warning restore 1591
}
