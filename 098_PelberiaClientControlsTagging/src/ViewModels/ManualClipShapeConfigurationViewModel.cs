/*
 * Configuration for a manual clip shape that can take part in exclusive links, holding the ids of
 * its exclusive partners and a command for link actions.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels;

using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

using System.Windows.Input;

using ReactiveUI;

public class ManualClipShapeConfigurationViewModel : ExtendedShapeConfigurationViewModel,
                                                     IExclusiveLinkableShapeConfiguration
{
    private string[] _exclusiveLinkIds;

    public ManualClipShapeConfigurationViewModel()
    { }

    public ManualClipShapeConfigurationViewModel(ManualClipShapeConfigurationViewModel other)
        : base(other)
    {
        // The copy references the same array instance as the original. Assigning a new array on
        // either one leaves the other untouched, but in-place element changes show in both.
        _exclusiveLinkIds = other.ExclusiveLinkIds;
    }

    #region IExclusiveLinkableShapeConfiguration Members

    public string[] ExclusiveLinkIds
    {
        get => _exclusiveLinkIds;
        set => this.RaiseAndSetIfChanged(ref _exclusiveLinkIds, value);
    }

    public ICommand ExclusiveLinkActionCommand { get; set; }

    #endregion
}
