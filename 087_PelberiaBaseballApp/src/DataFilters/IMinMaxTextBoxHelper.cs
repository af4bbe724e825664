using Avalonia.Controls;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// Writes a min or max text box's edited text back to the range it is bound to.
/// </summary>
public interface IMinMaxTextBoxHelper
{
    void SetValueBack(TextBox textBox);
}
