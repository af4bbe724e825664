/*
 * Asks for a practice-session playlist of a given type, narrowed by session ids, player names,
 * team names and segments.
 */
using System;
namespace LanvaLix.Editor
{
    public sealed class CreatePracticeSessionPlaylist
    {
        public PracticeSessionPlaylistType Type { get; set; }
        public string[] SessionIds { get; set; }
        public string[] PlayerNames { get; set; }
        public string[] TeamNames { get; set; }
        public PracticeSessionEventSegment[] Segments { get; set; }
    }
}
