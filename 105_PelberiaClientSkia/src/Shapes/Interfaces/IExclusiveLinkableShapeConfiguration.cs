/*
 * Linkable shape configuration that holds its exclusive link ids and a command for their action.
 */
using System.Windows.Input;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IExclusiveLinkableShapeConfiguration : ILinkableShapeConfiguration, IShapeTextConfiguration
{
    string[] ExclusiveLinkIds { get; set; }
    ICommand ExclusiveLinkActionCommand { get; set; }
}
