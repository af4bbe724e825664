using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;

namespace Pelberia.Editor.View.Panels;

/// <summary>
/// A markup <see cref="DataTemplate"/> whose content is built in code, for the grid columns that
/// take one (CellTemplateOverride) in the panels built in code.
/// </summary>
internal static class CodeDataTemplate
{
    public static DataTemplate Of<T>(Func<Control> build) => new()
    {
        DataType = typeof(T),
        Content = new Func<IServiceProvider?, object>(_ => new TemplateResult<Control>(build(), new NameScope())),
    };
}
