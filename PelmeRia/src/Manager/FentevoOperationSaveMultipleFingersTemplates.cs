/*
 * Operation that writes several finger templates to a controller in one run. It pairs each
 * template with the position at the same index and reports progress through the optional callback.
 * Only FM9000, Virdi, ZKFinger and Lumidigm controllers are handled; any other type returns "Not
 * implemented!" without touching the controller.
 */
using Fentevo.FentevoLib.Utils;
using static Fentevo.FentevoLib.Utils.OperationProgress;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRia.Manager
{
    public class FentevoOperationSaveMultipleFingersTemplates : FentevoFingerOperations
    {
        private List<int> positionsList;
        private List<string> templatesList;
        public FentevoOperationSaveMultipleFingersTemplates(List<int> position, int controllerId, List<String> templates, ControllerType controllerType, OnProgress onProgress = null)
            : base(controllerId, controllerType, onProgress)
        {
            this.templatesList = templates;
            this. positionsList = position;
        }

        public override object Do(IFentevoController controller)
        {
            string output = "";

            OperationProgress progress = new OperationProgress();

            switch (cType)
            {
                case ControllerType.FM9000:
                case ControllerType.Virdi:
                case ControllerType.ZKFinger:
                case ControllerType.Lumidigm:
                    // Lists of different length save nothing and leave output empty.
                    if (templatesList.Count == positionsList.Count) {
                        // This is each template's share of 100. Four templates give 25, so the
                        // reports after each save read 0, 25, 50 and 75. Two empty lists make this
                        // infinity, but the loop then never runs.
                        float steps = 100 / (float)templatesList.Count;
                        for (int i = 0; i < templatesList.Count; i++)
                        {
                            controller.SaveFingerTemplate((uint)positionsList[i], templatesList[i]);
                            if ((object)OnProgress != null)
                            {
                                progress.Progress = (int)(i * steps);
                                OnProgress(progress);
                            }
                        }

                        if ((object)OnProgress != null) {
                            progress.Progress = 100;
                            progress.ExitCode = 0;
                            OnProgress(progress);
                        }
                        
                            output = "Save finger template";
                    }
                    else output = "";
                    break;
                default:
                    output = "Not implemented!";
                    break;
            }

            // This runs on every path. After success ExitCode is already 0, so the 100/0 report is
            // sent again; on other paths any nonzero ExitCode becomes -1.
            if ((object)OnProgress != null) {
                progress.Progress = 100;
                if (progress.ExitCode != 0) progress.ExitCode = -1;
                OnProgress(progress);
            }

            return output;
        }
    }
}
