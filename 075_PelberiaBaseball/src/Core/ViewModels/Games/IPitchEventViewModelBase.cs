/*
 * Defines a view model that wraps a read-only at-bat video event and has settable video options.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public interface IPitchEventViewModelBase : IViewModel
{
    IReadOnlyAtBatVideoEvent Model { get; }

    public AtBatVideoOptions VideoOptions { get; set; }
}
