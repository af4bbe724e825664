/*
 * Tells a close batch caused by application shutdown apart from closing panels.
 */
namespace Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;

public enum MediaUploadBatchCloseKind
{
    ApplicationShutdown,
    ClosePanels
}
