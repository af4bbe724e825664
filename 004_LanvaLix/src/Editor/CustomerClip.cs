/*
 * A clip inside a customer edit: title, comments, order, source game and event, display color and
 * flags, group duration, overlay text, watched percent and trim timings.
 */
using Newtonsoft.Json;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;

namespace LanvaLix.Editor
{
    public class CustomerClip : MediaEntity
    {
        public string Title { get; set; }
        public string Comments { get; set; }
        public int Order { get; set; }
        public DocumentRef Edit { get; set; }
        public DateTime Added { get; set; }
        public GameRef Game { get; set; }
        public DateTime GameDate { get; set; }
        public string SlideID { get; set; }
        public string ImageType { get; set; }
        public SportEventRef Event { get; set; }
        public IDictionary<string, object> EventData { get; set; }
        public string Color { get; set; }
        public bool IsGroup { get; set; }
        public bool IsFlagged { get; set; }
        public uint? GroupDuration { get; set; }
        public string SimpleTextOverlay { get; set; }
        public uint? WatchedPercent { get; set; }
        /// <summary>
        /// Timings starts as a new ClipTimings, so a freshly built clip has timings unless they are
        /// later set to null.
        /// </summary>
        public ClipTimings Timings { get; set; } = new ClipTimings();
    }
}
