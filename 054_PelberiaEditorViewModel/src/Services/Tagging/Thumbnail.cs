/*
 * Immutable record that pairs a thumbnail identifier with its path.
 */
namespace Pelberia.Editor.ViewModel.Services.Tagging;

public record Thumbnail(
    string Id,
    string Path);
