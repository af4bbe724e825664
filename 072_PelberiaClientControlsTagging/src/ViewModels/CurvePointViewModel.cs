namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// The curve point editor's data: the link property group whose X and Y edit the selected links'
/// curve point and whose clear command removes it.
/// </summary>
public class CurvePointViewModel(LinkPropertyGroupViewModel point)
{
    public LinkPropertyGroupViewModel Point { get; } = point;
}
