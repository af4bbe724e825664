/*
 * Fluent tagging page builder: it takes a title, a team selection and page contexts, then builds
 * an array of page controls.
 */
using Avalonia.Controls;
using TelvaRia.Core.ViewModels.Filters.Team;

namespace TelvaRia.App.Services.Printing;

public interface ITaggingPdfPageBuilder
{
    TaggingPdfPageBuilder WithTitle(string printTitle);
    TaggingPdfPageBuilder WithTeamSelectionInfo(TeamFilterSelection teamFilterSelection);
    TaggingPdfPageBuilder WithPages(PagePrintContext[] pageContexts);
    Control[] Build();
}
