/*
 * Bundles what the editor shows for one clip: the customer clip, its media sources, event
 * information columns, text overlay, tags, video angles and local capture event.
 */
using Newtonsoft.Json;
using LanvaLix.Assets;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Collections.Generic;

namespace LanvaLix.Editor
{
    public class EditorClip
    {
        public CustomerClip CustomerClip { get; set; }
        public List<MediaSource> MediaSources { get; set; }
        public List<EditorColumn> EventInformation { get; set; }
        public TextOverlay TextOverlay { get; set; }
        public List<EventTag> Tags { get; set; }
        public List<VideoAngle> Angles { get; set; }
        public LocalCaptureEvent CustomerEvent { get; set; }
    }
}
