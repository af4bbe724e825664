using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Pelberia.Common;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.UIModel;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's BipZoneFilter; its facets are edited through the base class.
/// </summary>
public sealed class BipZoneFilterViewModel : DataFilterViewModelBase, IFieldZoneFacetGroup
{
    public BipZoneFilterViewModel(IDataFilterStateProvider stateProvider, IConfigurationProvider configurationProvider) : base(stateProvider)
    {
        IsBaseball = configurationProvider.IsBaseball;
    }

    public bool IsBaseball { get; }

    /// <summary>The zone options' facets, in the options' order (InfieldLeftSide first), as the view's check boxes take them.</summary>
    public IReadOnlyList<IFilterFacet<IMultiGameAtBatEvent>> BipZoneByOptionFacets => ((BipZoneFilter)Filter!).BipZoneByOption.AllFacets;

    /// <summary>The field zones' facets (the filter's BipZoneById), as the view's field chart, FieldZonesControl, takes them.</summary>
    public IEnumerable<IFieldZoneFacet> AllFacets => ((BipZoneFilter)Filter!).BipZoneById.AllFacets.Cast<IFieldZoneFacet>();

    public bool InfieldLeftSideChoice { get => Choice(0); set => Choose(0, value); }
    public bool InfieldRightSideChoice { get => Choice(1); set => Choose(1, value); }
    public bool AllInfieldChoice { get => Choice(2); set => Choose(2, value); }
    public bool AllOutfieldLeftChoice { get => Choice(3); set => Choose(3, value); }
    public bool AllOutfieldCenterChoice { get => Choice(4); set => Choose(4, value); }
    public bool AllOutfieldRightChoice { get => Choice(5); set => Choose(5, value); }
    public bool AllOutfieldChoice { get => Choice(6); set => Choose(6, value); }
    public bool AllHomeRunsChoice { get => Choice(7); set => Choose(7, value); }

    private bool Choice(int index) => Filter != null && BipZoneByOptionFacets[index].IsSelected;

    private void Choose(int index, bool value) => BipZoneByOptionFacets[index].IsSelected = value;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BipZone;
}
