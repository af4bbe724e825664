/*
 * Builds the Avalonia controls placed on printed PDF pages: a page header, a compact summary of
 * the team filter selection and a page footer. Each method wraps its inputs in a new view model,
 * sets it as the control's DataContext and returns the control.
 */
using Avalonia;
using Avalonia.Controls;
using TelvaRia.App.Views.Printing;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Printing;

namespace TelvaRia.App.Services.Printing;

public class PdfControlsFactory : IPdfControlsFactory
{
    #region IPdfControlsFactory

    public Control GetHeader(string title, System.Nullable<Thickness> margin = null)
    {
        // With no margin given, the header gets 40 on the left, right and bottom and 20 on top.
        var finalMargin = margin ?? new Thickness(40, 20, 40, 40);

        PageHeaderViewModel dataContext = new(title);
        return new PageHeader { DataContext = dataContext, Margin = finalMargin };
    }

    public Control GetTeamFilteringCompactSummary(TeamFilterSelection teamFilterSelection, string? additionalInfo = null, Thickness? margin = null)
    {
        // With no margin given, the summary gets 40 on the left and right and none above or below.
        var finalMargin = margin ?? new Thickness(40, 0);
        PageTeamFilterSelectionViewModel dataContext = new(teamFilterSelection, additionalInfo);
        return new TeamFilteringCompactSummary { DataContext = dataContext, Margin = finalMargin };
    }

    public Control GetFooter(string numberingLabel)
    {
        PageFooterViewModel dataContext = new("©2019-2020 Northwind Analytics", numberingLabel);
        return new PageFooter { DataContext = dataContext };
    }

    #endregion
}
