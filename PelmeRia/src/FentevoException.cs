/*
 * Base exception for the library, carrying only a message. The two subclasses narrow the cause.
 */
using System;

namespace PelmeRia
{
    public class FentevoException : Exception
    {
        public FentevoException(string msg)
            : base(msg)
        { }
    }
}
