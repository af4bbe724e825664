namespace LanvaLix.Editor
{
    public enum EditType
    {
        /// <summary>
        /// Values are explicit and sparse (0, 2, 4, 32). Storage depends on these exact numbers, so
        /// do not renumber.
        /// </summary>
        CustomEdit = 0,
        PelberiaSourceEdit = 2,
        TeamSourceEdit = 4,
        SourceEdit = 32,
        FullGameEditType = 64,
        Custom = CustomEdit,
        Video = 128,
        Highlight = 256,
        Create = 512,
        LiveProduction = 1024,
        AutoProduction = 2048,
        Segment = 4096,
        VideoSegment = 8192,
        RecordingsSegment = 16384,
        Confirmed = 32768,
        Pending = 65536,
        Active = 131072,        // query value only: matches Confirmed and Pending edits
        MyMagicClips = 262144,
        MyMagicClips_Edit = 524288,
        Clip = 1048576,
        Report = 2097152,
        Story = 4194304,
        Xml = 8388608,
        // The edit kinds the timeline's row perspectives are chosen by: the panel names them Live,
        // Standard and Schedule.
        Automatica = Live,
        Interactive = Standard,
        Quick = Schedule,
        XmpMetadataInPlace = 134217728,
        Timeline = 268435456,
        PlayerClip = TeamSourceEdit,    // a team's timeline, as the Timelines list's Team type, its New Timeline and the team-source read scope name it
        Duration = 1073741824,  // an edit recorded over a duration (its playlists open with DurationalRecording)
        Shared = 8,             // an edit shared to the user: not editable
        None = -1,              // no edit kind: not handled by the edit panels
        Instance = 16,
        // Edit kinds of another API version that the editor panels test; negative so that they
        // share no bit with the stored and query values above.
        Live = TeamSourceEdit,  // a team's game timeline (a live game's edit is one while the game runs)
        Standard = CustomEdit,  // a custom edit, whose timeline takes the row perspectives too
        Schedule = -4,
        Practice = -5,
        Playlist = -6,
        ManualEdit = -7,
        Compilation = -8,
        Hls = Video,            // a video edit (live capture, imported video): its video is an HLS asset
        CoverageTimeline = CustomEdit,  // a custom edit, as the Timeline view's paste, duplicate and drop code names it
        AutomaticPlaylist = -11,
        Document = -12,
        Transient = -13,
        AssetClipEdit = -14,
        Normal = -15,
        Compare = -16,
        Edit = CustomEdit,      // a custom edit, as the Custom Edits panel's new-edit button names it
        Tag = TeamSourceEdit,   // a team's timeline of a game's tagged events, as the matrix perspectives name it
        Summary = -19,
        OutputPackage = -20,
        Stream = -21,           // the edit of a live stream's content (the control panel ends a manual clip on leaving it)
        StatsPlaylist = -22,    // a playlist made from stats; opened as a team-source playlist of the Stats source
        PublicEdit = -23        // an edit the baseball app makes from clips of its reports
    }
}
