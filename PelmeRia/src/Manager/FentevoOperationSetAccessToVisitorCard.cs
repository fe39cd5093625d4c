/*
 * Operation that has the controller copy user access from a source card to a destination card,
 * also passing a no-access card. The optional validity window and lost flag pass through
 * unchanged, and the boolean outcome becomes a message and a single final progress report.
 */
using Fentevo.FentevoLib.Utils;
using static Fentevo.FentevoLib.Utils.OperationProgress;
using System;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetAccessToVisitorCard : FentevoOperationBase
    {
        private string SourceCard;
        private string DestinationCard;
        private string NoAccessCard;
        private DateTime? ValidFrom;
        private DateTime? ValidTo;
        private bool? IsLost;
        public FentevoOperationSetAccessToVisitorCard(string sourceCard, string destinationCard, string noAccessCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null, OnProgress onProgress = null) {
            this.SourceCard = sourceCard;
            this.DestinationCard = destinationCard;
            this.NoAccessCard = noAccessCard;
            this.ValidFrom = validFrom;
            this.ValidTo = validTo;
            this.IsLost = isLost;
            this.OnProgress = onProgress;
        }

        public override object Do(IFentevoController controller) {
            OperationProgress progress = new OperationProgress();
            // Both outcomes report Progress 100, with ExitCode 0 for success and -1 for failure,
            // and the callback fires only when one was given. An exception from CopyUserAccess
            // skips the report entirely.
            if (controller.CopyUserAccess(SourceCard, DestinationCard, NoAccessCard, ValidFrom, ValidTo, IsLost)) {
                progress.Progress = 100;
                progress.ExitCode = 0;
                if ((object)OnProgress != null) OnProgress(progress);
                return "Access set to visitor card";
            } else {
                progress.Progress = 100;
                progress.ExitCode = -1;
                if ((object)OnProgress != null) OnProgress(progress);
                return "Setting access failed";
            }
        }
    }
}
