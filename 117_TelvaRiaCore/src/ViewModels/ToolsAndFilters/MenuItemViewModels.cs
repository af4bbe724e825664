using System.Windows.Input;

namespace TelvaRia.Core.ViewModels.ToolsAndFilters;

/// <summary>An entry of the tools menu: a command item or a separator.</summary>
public interface IMenuItemViewModel
{
    /// <summary>The text shown; an underscore marks the access key.</summary>
    string? Header { get; }

    ICommand? Command { get; }
}

/// <summary>A menu entry that runs a command.</summary>
public class MenuItemViewModel : IMenuItemViewModel
{
    public MenuItemViewModel(string header, ICommand command)
    {
        Header = header;
        Command = command;
    }

    public string? Header { get; }

    public ICommand? Command { get; }
}

/// <summary>A line between groups of menu entries.</summary>
public class SeparatorItemViewModel : IMenuItemViewModel
{
    public string? Header => "-";

    public ICommand? Command => null;
}
