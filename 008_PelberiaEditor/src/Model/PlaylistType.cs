/*
 * Reactive description of how a playlist may be used. The read-only, transient and snapshot flags
 * raise change notifications, the other flags are set once at creation, and CanEdit is derived
 * from two of the reactive flags. Equality and hashing use the three reactive flags plus
 * OpeningModes, and require the same runtime type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.Model;

[TypeKey(TypeKey = "PlaylistType")]
public partial class PlaylistType : ReactiveViewModel
{
    /// <summary>
    /// Backs CanEdit. It is built in the constructor and disposed together with the view model's
    /// Disposables.
    /// </summary>
    private readonly ObservableAsPropertyHelper<bool> _canEdit;
    [Reactive] public partial bool IsReadOnly { get; set; }
    [Reactive] public partial bool IsTransient { get; set; }
    /// <summary>
    /// These init-only flags play no part in equality or hashing.
    /// </summary>
    public bool AutoPlay { get; init; }
    public bool SkipEvaluatingTags { get; init; }
    public bool IsComposite { get; init; }
    [Reactive] public partial bool IsSnapshot { get; set; }
    public PlaylistOpeningModes OpeningModes { get; }
    public bool IsCreatedFromMatrix { get; init; }
    /// <summary>
    /// Reads false while the helper is still null, before the constructor has built it.
    /// </summary>
    public bool CanEdit => _canEdit?.Value ?? false;
    public PlaylistType() : this(false, false, false, PlaylistOpeningModes.None)
    {
    }

    public PlaylistType(
        bool isReadOnly = false,
        bool isTransient = false,
        bool isSnapshot = false,
        PlaylistOpeningModes openingModes = PlaylistOpeningModes.None)
    {
        IsReadOnly = isReadOnly;
        IsTransient = isTransient;
        IsSnapshot = isSnapshot;
        OpeningModes = openingModes;
        // Recomputes whenever either flag changes. CanEdit is true only when the playlist is
        // neither transient nor read-only, so transient true with read-only false gives false.
        _canEdit = this
            .WhenAnyValue(
                x => x.IsTransient,
                x => x.IsReadOnly)
            .Select(values => values is { Item1: false, Item2: false })
            .ToProperty(this, x => x.CanEdit)
            .DisposeWith(Disposables);
    }
    protected bool Equals(PlaylistType other)
    {
        return IsReadOnly == other.IsReadOnly &&
               IsTransient == other.IsTransient &&
               IsSnapshot == other.IsSnapshot &&
               OpeningModes == other.OpeningModes;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // A subclass instance never equals a plain PlaylistType, even when all its flags match.
        if (obj.GetType() != GetType()) return false;
        return Equals((PlaylistType)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(IsReadOnly, IsTransient, IsSnapshot, OpeningModes);
    }

    public override string ToString()
    {
        return $"CanEdit: {CanEdit} IsTransient: {IsTransient} IsSnapshot: {IsSnapshot} OpeningModes: {OpeningModes}";
    }

    /// <summary>
    /// Clears the transient and snapshot flags. Clearing transient makes CanEdit true unless the
    /// playlist is read-only.
    /// </summary>
    public void SetPersisted()
    {
        if (IsTransient)
        {
            IsTransient = false;
        }

        if (IsSnapshot)
        {
            IsSnapshot = false;
        }
    }
}
