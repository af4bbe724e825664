/*
 * Exposes a filter summary both as text and as descriptor items, with HasItems telling whether
 * there are any.
 */
using System;
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Leaderboards;

namespace TelvaRia.Core.ViewModels.Filters;

public interface IFiltrationSummaryViewModel : IDisposable
{
    string SummaryText { get; }
    IReadOnlyCollection<FilterDescriptorViewModel> SummaryItems { get; }
    bool HasItems { get; }
}
