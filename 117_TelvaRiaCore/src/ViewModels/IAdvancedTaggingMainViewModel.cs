/*
 * Routable, disposable main view model that exposes the tagging report view model.
 */
using System;
using ReactiveUI;

namespace TelvaRia.Core.ViewModels;

public interface IAdvancedTaggingMainViewModel : IRoutableViewModel, IDisposable
{
    #region Data
    TaggingViewModel TagReports { get; }
    #endregion
}
