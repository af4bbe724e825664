using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Services.Reporting
{
    /// <summary>
    /// Defines a provider to fetch clips (from preview or other type of model) and formats it to basic report content before it gets handed
    /// to the <see cref="IReportComposerFactory"/> and the report can be composed for printing.
    /// </summary>
    public interface IReportDataProvider<in T> where T : PrintEventArgs
    {
        /// <summary>
        /// Builds a report from the print arguments; useSelectionOnly limits it to the selection,
        /// and customTitle replaces the default title.
        /// </summary>
        Task<IReportComposerBase> GetReport(T printArgs, bool useSelectionOnly,
            bool isComposite, string customTitle, PaperLayout paperLayout);

        /// <summary>
        /// Suffix appended to the report file name for this provider.
        /// </summary>
        string GetFileNameEnding();
    }
}
