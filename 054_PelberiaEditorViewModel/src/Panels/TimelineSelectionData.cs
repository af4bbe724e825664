/*
 * Clip selection data that also carries the timeline rows the selection came from, with all other
 * selection details passed to ClipsSelectionData.
 */
using System.Collections.Generic;

using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class TimelineSelectionData<TData> : ClipsSelectionData<TData>
    {
        public RowViewModel[] TimelineRows { get; }

        public TimelineSelectionData(TData[] clips,
            PanelDescriptor sourcePanel,
            bool isRow,
            RowViewModel[] timelineRows,
            IDictionary<EventTag, TData[]> clipsPerTag = null,
            IEnumerable<EventTag> tags = null,
            string groupTitle = null) : base(clips, sourcePanel, isRow, clipsPerTag, tags, groupTitle)
        {
            // A null row array becomes an empty array, so consumers can enumerate TimelineRows
            // without a null check.
            TimelineRows = timelineRows ?? new RowViewModel[] { };
        }
    }
}
