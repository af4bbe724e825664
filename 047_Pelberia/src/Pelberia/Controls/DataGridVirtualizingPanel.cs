/*
 * Empty VirtualizingStackPanel subclass with no behavior of its own.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Controls;

namespace Pelberia.Controls;

public class DataGridVirtualizingPanel : VirtualizingStackPanel
{ }
