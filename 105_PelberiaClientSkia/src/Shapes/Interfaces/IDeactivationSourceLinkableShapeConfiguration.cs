/*
 * Linkable shape configuration that holds its deactivation link ids and a command for their
 * action.
 */
using System.Windows.Input;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IDeactivationSourceLinkableShapeConfiguration : ILinkableShapeConfiguration, IShapeTextConfiguration
{
    string[] DeactivationLinkIds { get; set; }
    ICommand DeactivationLinkActionCommand { get; set; }
}
