using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// One content choice of the export edit dialog, offered enabled or disabled.
/// </summary>
public class ExportContentViewModel
{
    public ExportContentViewModel(ExportContent exportContent, bool isEnabled)
    {
        ExportContent = exportContent;
        IsEnabled = isEnabled;
    }

    public ExportContent ExportContent { get; }

    public bool IsEnabled { get; }
}
