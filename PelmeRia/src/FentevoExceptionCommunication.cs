/*
 * Subtype for communication failures. A catch of FentevoException also catches it.
 */
namespace PelmeRia
{
    public class FentevoExceptionCommunication : FentevoException
    {
        public FentevoExceptionCommunication(string msg)
            : base(msg)
        { }
    }
}
