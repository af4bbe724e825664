using System;

namespace Pelberia.Editor.App.Services;

/// <summary>
/// Download progress of an update: a percentage and the text shown with it.
/// </summary>
public class UpdateProgressChangedEventArgs(int progress, string status) : EventArgs
{
    public int Progress { get; } = progress;

    public string Status { get; } = status;
}
