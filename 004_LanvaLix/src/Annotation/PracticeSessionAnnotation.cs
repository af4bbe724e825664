/*
 * Sealed baseball annotation with the same logging-progress, external-id, clip-length,
 * copied-field and file-type properties as BaseballTeamLoggerBaseballGameAnnotation. It derives
 * from BaseballAnnotation instead of SportAnnotation.
 */
using System;

namespace LanvaLix.Annotation
{
    public sealed class PracticeSessionAnnotation : BaseballAnnotation
    {  
        public int NotesCount { get; set; }

        public int FlagsCount { get; set; }

        public int LastLoggedInning { get; set; }

        public bool LastLoggedInningTop { get; set; }

        /// <summary>
        /// Nullable, so a session with no log date holds null.
        /// </summary>
        public DateTime? LogDate { get; set; }

        public string ExternalStadium { get; set; }

        public int NonBipClipLength { get; set; }

        public int BipClipLength { get; set; }

        public string[] CopiedDataFields { get; set; }

        public ExternalFileType FileType { get; set; }

        public string ExternalGameId { get; set; }
    }
}
