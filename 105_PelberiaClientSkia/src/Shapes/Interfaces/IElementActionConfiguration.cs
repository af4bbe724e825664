/*
 * Configuration that holds an ICommand for the element action.
 */
using System.Windows.Input;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IElementActionConfiguration
{
    ICommand ElementActionCommand { get; set; }
}
