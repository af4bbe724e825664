using Avalonia.Controls.Templates;

namespace TelvaRia.App.Views.Shared;

/// <summary>Content shown as plain text (a grid header's caption).</summary>
public class TextContent
{
    public string? Text { get; set; }
}

/// <summary>Content built from a data template (a grid header drawn by its own template).</summary>
public class TemplateContent
{
    public IDataTemplate? Template { get; set; }
}
