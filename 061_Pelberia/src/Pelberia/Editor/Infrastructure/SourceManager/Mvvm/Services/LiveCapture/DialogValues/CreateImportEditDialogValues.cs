/*
 * Plain mutable property bag that holds the choices from an import-and-edit dialog; it has no
 * logic, so every flag stays false until set.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;

public class CreateImportEditDialogValues
{
    public GameType GameType { get; set; }
    public bool DoUploadToCloud { get; set; }
    public bool IsCreateEditEnabled { get; set; }
    public bool IsPreviewMuted { get; set; }
    public bool IsIncludeAudio { get; set; }
    public bool IsTransmux { get; set; }
    public bool ConvertToHls { get; set; }
}
