/*
 * Empty ContentPresenter subclass that adds no behavior of its own.
 */
using Avalonia.Controls.Presenters;

namespace Pelberia.Controls;

public class CellPresenter : ContentPresenter
{
}
