/*
 * A page of editor clips with the column configurations that describe them; Metadata starts empty,
 * not null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public class EditorPlaylist
    {
        public PagedResponse<EditorClip> Items { get; set; }
        public List<EditorColumnConfiguration> Metadata { get; set; } = new List<EditorColumnConfiguration>();
    }
}
