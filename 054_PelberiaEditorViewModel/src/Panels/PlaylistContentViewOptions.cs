namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// The positional parameter feeds an init-only property, so copies can change it through a with
/// expression.
/// </summary>
public record PlaylistContentViewOptions(bool LoadFirstAsset)
{
    /// <summary>
    /// Load first asset.
    /// </summary>
    public bool LoadFirstAsset { get; init; } = LoadFirstAsset;
}
