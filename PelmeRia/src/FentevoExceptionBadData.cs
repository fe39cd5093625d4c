/*
 * Subtype for bad data. A catch of FentevoException also catches it.
 */
namespace PelmeRia
{
    public class FentevoExceptionBadData : FentevoException
    {
        public FentevoExceptionBadData(string msg)
            : base(msg)
        { }
    }
}
