using System.Collections.Generic;

namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// The state of a running operation, handed to its caller's callback: how far it is (percent),
    /// the messages so far, and when it ends, its exit code and message (ExitCode 0 is success).
    /// </summary>
    public class OperationProgress
    {
        public delegate void OnProgress(OperationProgress progress);

        public int Progress { get; set; }
        public List<string> ProgressMessages { get; set; }
        public int ExitCode { get; set; }
        public string ExitMessage { get; set; }
        public string SystemMessage { get; set; }
    }
}
