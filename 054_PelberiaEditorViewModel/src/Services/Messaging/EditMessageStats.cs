using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Services.Messaging;

/// <summary>
/// Message counts of one edit: one thread per clip, keyed by clip id.
/// </summary>
public record EditMessageStats(
    string EditId,
    IReadOnlyDictionary<string, ThreadModel> ClipStats)
{
    public static readonly EditMessageStats Empty = new(string.Empty, new Dictionary<string, ThreadModel>());
}
