namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// The curve point editor's data for the properties view's Style tab (CurvePoint.axaml binds to a
/// CurvePointViewModel): the canvas' link property group.
/// </summary>
public partial class TaggingCanvasViewModel
{
    private CurvePointViewModel _curvePoint;

    public CurvePointViewModel CurvePoint => _curvePoint ??= new CurvePointViewModel(LinkConfiguration);
}
