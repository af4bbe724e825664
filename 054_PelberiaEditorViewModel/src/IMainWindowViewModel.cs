using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Main;

namespace Pelberia.Editor.ViewModel;

/// <summary>
/// The panels the main window binds to. Each is exposed as a concrete view-model type, not as an
/// interface.
/// </summary>
public interface IMainWindowViewModel
{
    TaggingViewModel Tagging { get; }
    CustomerEditsPanelViewModel CustomEditsPanel { get; }
    SourceEditsPanelViewModel SourceEditsPanel { get; }
    TaggingTemplatesPanelViewModel TaggingTemplatesPanel { get; }
    VideoAssetsPanelViewModel VideoAssetsPanel { get; }
    ContentScaleViewModel ContentScale { get; }

    /// <summary>Closes the edit panes of every area as one batch; false when one of them stays open.</summary>
    Task<bool> CloseEditPanes(Services.MediaUploadBatchClose.MediaUploadBatchCloseKind kind);
}
