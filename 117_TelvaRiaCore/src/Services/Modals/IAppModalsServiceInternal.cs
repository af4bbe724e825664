using System;
using Pelberia.Common;

namespace TelvaRia.Core.Services.Modals;

/// <summary>
/// Provides access to the modal to all the existing windows
/// </summary>
public interface IAppModalsServiceInternal : IAppModalsService
{
    /// <summary>
    /// Fires when a modal needs to be shown
    /// </summary>
    IObservable<IModalViewModelBase> ShowModalView { get; }
}
