/*
 * Logging contract with three LogMessage overloads, from kind and text up to details, function,
 * exception and debug level.
 */
using System;

namespace Fentevo.FentevoLib.Logger
{
    public interface IMessageLog
    {
        void LogMessage(Message message, string text);
        void LogMessage(Message message, string text, Exception exception);
        void LogMessage(Message message, string text, string details, string function = null, Exception exception = null, int debugLevel = 0);
    }
}
