/*
 * Sets up the main tab window's frames. After the base setup, frame 0 gets the edited object as
 * its root and frame 4 gets a newly constructed ProcedurePerformanceGenerating with an empty id,
 * so _frames needs at least five entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    public class MainJsonWindow : JsonTabWindow
    {
        protected override void SetupFrames(Type dataType, object dataObject, string dataId)
        {
            base.SetupFrames(dataType, dataObject, dataId);

            _frames[0].SetRootObject(dataType, dataObject, dataId);

            ProcedurePerformanceReportEntry.ProcedurePerformanceGenerating generating =
                new ProcedurePerformanceReportEntry.ProcedurePerformanceGenerating();
            _frames[4].SetRootObject(typeof(ProcedurePerformanceReportEntry.ProcedurePerformanceGenerating), generating, "");
        }
    }
}
