/*
 * Event data holding the title of an activated zone.
 */
using System;

namespace Pelberia.Client.Controls.ShotChart.Events;

public class ZoneActivatedEventArgs(string title) : EventArgs
{
    public string Title { get; } = title;
}
