namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

/// <summary>
/// Where an asset's video is, as the Video Assets list's Location column shows it: the original
/// file's path (Exists while that file is on this machine) or where its copies are, whether the
/// asset is being checked, and whether its last operation failed (Status says how).
/// </summary>
public sealed record AssetLocation(string? Path, bool Exists, bool IsChecking, bool HasError, LocationStatus Status);
