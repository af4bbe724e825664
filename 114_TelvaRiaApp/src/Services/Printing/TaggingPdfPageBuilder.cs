/*
 * Collects a title, a team filter selection and page contexts through chained setters, then Build
 * turns each page context into a full page control. Validate runs first and throws when no page
 * was added or no selection was set; a null title is not checked. Each page is a three-row grid
 * holding the factory's team summary header, the page's grid and a footer built from its numbering
 * label.
 */
using System.Collections.Generic;
using Avalonia;
using TelvaRia.App.Extensions;
using TelvaRia.Core.ViewModels.Filters.Team;
using Avalonia.Controls;
using System;
using System.Linq;

namespace TelvaRia.App.Services.Printing;

public class TaggingPdfPageBuilder : ITaggingPdfPageBuilder
{
    private readonly IPdfControlsFactory _pdfControlsFactory;
    private string _title;
    private TeamFilterSelection _teamFilterSelection;

    private readonly List<PagePrintContext> _pageContexts = new List<PagePrintContext>();

    public TaggingPdfPageBuilder(IPdfControlsFactory pdfControlsFactory)
    {
        _pdfControlsFactory = pdfControlsFactory;
    }

    public TaggingPdfPageBuilder WithTitle(string printTitle)
    {
        _title = printTitle;
        return this;
    }

    public TaggingPdfPageBuilder WithTeamSelectionInfo(TeamFilterSelection teamFilterSelection)
    {
        _teamFilterSelection = teamFilterSelection;
        return this;
    }

    /// <summary>
    /// Appends rather than replaces, so repeated calls on one builder accumulate pages.
    /// </summary>
    public TaggingPdfPageBuilder WithPages(PagePrintContext[] pageContexts)
    {
        _pageContexts.AddRange(pageContexts);
        return this;
    }

    public Control[] Build()
    {
        Validate();

        var allPages = _pageContexts.Select(t => AddPage(_title, t)).ToArray();

        return allPages;
    }

    private void Validate()
    {
        if (_pageContexts.Count == 0)
        {
            throw new InvalidOperationException("No pages to print.");
        }

        if (_teamFilterSelection == null)
        {
            throw new InvalidOperationException("Team Filter Selection has not been set.");
        }
    }

    private Control AddPage(string printTitle, PagePrintContext pagePrintContext)
    {
        // Auto rows size the header and footer to their content, while the star row gives the page
        // body the remaining height.
        var container = new Grid { RowDefinitions = new RowDefinitions("auto * auto") };
        var header = _pdfControlsFactory.GetTeamFilteringCompactSummary(_teamFilterSelection, printTitle, new Thickness(40, 20, 40, 0));

        var pageFooter = _pdfControlsFactory.GetFooter(pagePrintContext.PageNumberingLabel);
        container.AddRowChildren(header, pagePrintContext.PageControl, pageFooter);

        return container;
    }
}
