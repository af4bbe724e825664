namespace Pelberia.Editor.ViewModel.Resources;

/// <summary>
/// Keys of the image resources that menu items name (IconResourceName); the views look the
/// images up by these keys.
/// </summary>
public static class Images
{
    public static string CustomEdit => nameof(CustomEdit);
    public static string Timeline => nameof(Timeline);
    public static string TaggingTemplate => nameof(TaggingTemplate);
    public static string StartLiveCapture => nameof(StartLiveCapture);
    public static string ImportVideo => nameof(ImportVideo);
    public static string TrashBin => nameof(TrashBin);
}

/// <summary>
/// Keys of the icon resources that context menu items name (IconResourceName).
/// </summary>
public static class Icons
{
    public static string CustomEdit => nameof(CustomEdit);
    public static string TrashBin => nameof(TrashBin);
}
