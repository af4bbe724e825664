using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// What the tagging properties view (TaggingCanvasPropertiesView.axaml) reads besides the property
/// groups: the curve point editor's data (CurvePoint.axaml binds to a CurvePointViewModel over the
/// canvas' link property group), and whether exactly one shape is selected, which the groups that
/// edit one shape at a time (tags, links, auto clip timing, position) need.
/// </summary>
public partial class TaggingCanvasViewModel
{
    private CurvePointViewModel _curvePoint;
    private ObservableAsPropertyHelper<bool> _isSingleSelection;

    public CurvePointViewModel CurvePoint => _curvePoint ??= new CurvePointViewModel(LinkConfiguration);

    public bool IsSingleSelection => (_isSingleSelection ??= this
        .WhenAnyValue(x => x.SelectedShapes)
        .Select(shapes => shapes?.Count() == 1)
        .ToProperty(this, x => x.IsSingleSelection)).Value;
}
