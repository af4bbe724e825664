/*
 * Event data for PauseChanged, carrying the job's new paused flag.
 */
using System;

namespace Pelberia.SourceManager.VMS.Services.Interfaces;

public class PauseEventArgs : EventArgs
{
    public bool IsPaused { get; set; }
}
