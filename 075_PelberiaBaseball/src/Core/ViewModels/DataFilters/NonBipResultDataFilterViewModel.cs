/*
 * Binds the non-BIP result filter page to its menu entry; it has no logic beyond the shared base
 * behaviour.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class NonBipResultDataFilterViewModel : DataFilterViewModelBase
{
    public NonBipResultDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.NonBipResult;
}
