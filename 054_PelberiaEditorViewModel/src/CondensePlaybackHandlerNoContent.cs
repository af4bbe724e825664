using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services;

namespace Pelberia.Editor.ViewModel;

/// <summary>
/// Applies the account scope gate to condensed playback for an edit id, using session state and
/// saved edit values.
/// </summary>
public class CondensePlaybackHandlerNoContent : ICondensePlaybackHandlerNoContent
{
    private readonly IEditProvider _editProvider;
    private readonly IScopeAccessProvider _scopeAccessProvider;
    private readonly ICondensePlaybackSessionState _sessionState;

    public CondensePlaybackHandlerNoContent(
        IEditProvider editProvider,
        IScopeAccessProvider scopeAccessProvider,
        ICondensePlaybackSessionState sessionState)
    {
        _editProvider = editProvider ?? throw new ArgumentNullException(nameof(editProvider));
        _scopeAccessProvider = scopeAccessProvider ?? throw new ArgumentNullException(nameof(scopeAccessProvider));
        _sessionState = sessionState ?? throw new ArgumentNullException(nameof(sessionState));
    }

    /// <summary>
    /// Returns true if condense playback is configured for the specified edit.
    /// </summary>
    public bool HasCondensePlayback(string editId)
    {
        return GetCondensePlayback(editId) != null;
    }

    /// <summary>
    /// Gets the saved condense playback start late for the specified edit, if condense playback is configured for it.
    /// </summary>
    public int? GetCondensePlayback(string editId)
    {
        // No-scope users always see auto-trim reset to off, even if the underlying edit has it enabled.
        if (!CanSetCondensePlayback())
        {
            return null;
        }

        if (!_sessionState.IsAutoTrimEnabled(editId))
        {
            return null;
        }

        return _editProvider.GetCondenseStartLate(editId);
    }

    /// <summary>
    /// Enables condense playback for the specified edit with its saved or default start late, if the conditions allow.
    /// </summary>
    public bool Set(string editId)
    {
        // Reuses the saved start-late value or the default, so re-enabling keeps the earlier
        // setting.
        return Set(editId, _editProvider.GetCondenseStartLate(editId) ?? Defaults.StartLateMilliseconds);
    }

    /// <summary>
    /// Updates condense playback for the specified edit, if the conditions allow.
    /// </summary>
    public bool Set(string editId, int startLateMilliseconds)
    {
        // No-scope users cannot enable auto-trim.
        if (!CanSetCondensePlayback())
        {
            return false;
        }

        // The flag is set before the value. Both writes happen only after the scope check passes.
        _sessionState.SetAutoTrimEnabled(editId, true);
        _editProvider.SetCondenseStartLate(editId, startLateMilliseconds);

        return true;
    }

    /// <summary>
    /// Unsets condense playback for the specified edit, if the conditions allow.
    /// </summary>
    public bool Unset(string editId)
    {
        if (!CanSetCondensePlayback())
        {
            return false;
        }

        // Unlike CondensePlaybackHandler.Disable, this also erases the saved start-late value.
        _sessionState.SetAutoTrimEnabled(editId, false);
        _editProvider.SetCondenseStartLate(editId, null);

        return true;
    }

    /// <summary>
    /// Gets whether or not the account access allows for condense playback to be set.
    /// </summary>
    public bool CanSetCondensePlayback() => _scopeAccessProvider.CondensePlayback;

    internal static class Defaults
    {
        /// <summary>
        /// The default start late value for condense playback when no value is set for the record.
        /// </summary>
        internal static readonly TimeSpan StartLate = TimeSpan.FromHours(6);
        /// <summary>
        /// 6 h gives 21,600,000 ms, which fits in an int.
        /// </summary>
        internal static readonly int StartLateMilliseconds = (int)StartLate.TotalMilliseconds;
    }
}
