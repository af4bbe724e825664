/*
 * Declares a flags enum for filtering app states, and an interface for a view model over one
 * ApplicationStateInfo with a name and labels. That view model is selectable, reports property
 * changes, publishes bool values and is disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reactive.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.AppState;

/// <summary>
/// Members get the implicit values 0 to 3, so All (3) equals New (1) | Legacy (2), and None (0) is
/// the empty set.
/// </summary>
[Flags]
public enum AppStatesFilterOptions
{
    [Display(Name = "None")]
    None,

    [Display(Name = "New")]
    New,

    [Display(Name = "Legacy")]
    Legacy,

    [Display(Name = "All")]
    All
}

public interface IAppStateInfoViewModel : ISelectableModel<ApplicationStateInfo>, INotifyPropertyChanged, IObservable<bool>, IDisposable
{
    string Name { get; set; }
    IReadOnlyCollection<string> Labels { get; set; }
}
