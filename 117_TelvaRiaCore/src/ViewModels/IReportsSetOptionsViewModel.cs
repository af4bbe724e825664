/*
 * Offers the report view options and the selected one, which can be set either through the
 * property or through SetSelectedViewOption.
 */
using System;
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.Core.ViewModels
{
    public interface IReportsSetOptionsViewModel : IDisposable
    {
        IReadOnlyCollection<ReportsViewOption> ViewOptions { get; }
        ReportsViewOption SelectedViewOption { get; set; }
        void SetSelectedViewOption(ReportsViewOption viewOption);
    }
}
