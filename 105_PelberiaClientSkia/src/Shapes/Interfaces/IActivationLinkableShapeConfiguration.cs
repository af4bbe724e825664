/*
 * Linkable shape configuration that holds its activation link ids and a command for their action.
 */
using System.Windows.Input;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IActivationLinkableShapeConfiguration : ILinkableShapeConfiguration, IShapeTextConfiguration
{
    string[] ActivationLinkIds { get; set; }
    ICommand ActivationLinkActionCommand { get; set; }
}
