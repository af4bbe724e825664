/*
 * Value records cached per edit and clip; each Unavailable instance has an empty title,
 * IsAvailable false and, for clips, order -1.
 */
namespace Pelberia.Editor.ViewModel.Services.Messaging;

public record ClipInfo(string Title, int Order, bool IsAvailable = true)
{
    public static readonly ClipInfo Unavailable = new(string.Empty, -1, false);
}

public record EditInfo(string Title, string? SportId = null, bool IsAvailable = true)
{
    public static readonly EditInfo Unavailable = new(string.Empty, null, false);
}
