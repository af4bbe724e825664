/*
 * Declares print requests published as pub/sub events, all sharing the PrintEventArgs base through
 * the constraint on PrintEventBase. Box score and user tag printing share the edit payload and
 * differ only in event type, while shot chart printing carries its own list of charts.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Data;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events
{
    public abstract class PrintEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The constraint keeps every print event's payload inside the PrintEventArgs hierarchy.
    /// </summary>
    public abstract class PrintEventBase<T> : PubSubEvent<T> where T : PrintEventArgs
    {
    }

    public class PrintEditEventArgs : PrintEventArgs
    {
        public PrintEditData[] Edits { get; set; }
    }

    public class PrintEditData
    {
        /// <summary>
        /// Edit is init-only, while the tag maps, each keyed by clip state, can be replaced after
        /// construction.
        /// </summary>
        public CustomerEdit Edit { get; init; }
        public Dictionary<CustomerClipState, EventTag[]> EditTags { get; set; }
        public Dictionary<CustomerClipState, EventTag[]> FilteredTags { get; set; }
        public Dictionary<CustomerClipState, EventTag[]> SelectedTags { get; set; }
        public string[] TeamsOrder { get; set; }
    }

    public class PrintEditEventBase : PrintEventBase<PrintEditEventArgs>
    {
    }

    public class PrintCustomDrawingEventArgs : PrintEventArgs
    {
        public PrintShotChartData[] ShotCharts { get; set; }
        public bool ShowZones { get; set; }
    }

    public class PrintShotChartData
    {
        public string EditId { get; init; }
        public string Title { get; set; }
        public int? ClipCount { get; init; }
    }


    #region Single Page Events

    public class PrintBoxScoreEvent : PrintEditEventBase
    {
    }

    public class PrintUserTagsEvent : PrintEditEventBase
    {
    }

    public class PrintShotChartEvent : PrintEventBase<PrintCustomDrawingEventArgs>
    {
    }
    #endregion
}
