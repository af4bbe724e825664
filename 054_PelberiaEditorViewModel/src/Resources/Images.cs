namespace Pelberia.Editor.ViewModel.Resources;

/// <summary>
/// The names of the icon resources the menus and panel context menus show; the views look an icon
/// up in the application resources by its name.
/// </summary>
public static class Images
{
    public const string CustomEdit = nameof(CustomEdit);
    public const string Timeline = nameof(Timeline);
    public const string TaggingTemplate = nameof(TaggingTemplate);
    public const string StartLiveCapture = nameof(StartLiveCapture);
    public const string ImportVideo = nameof(ImportVideo);
    public const string TrashBin = nameof(TrashBin);
}
