/*
 * Per-game annotation, derived from SportAnnotation, that records logging progress: note and flag
 * counts and the last inning logged with its half. It also keeps an optional log date, external
 * game and stadium ids, two clip lengths, copied field names and a file type.
 */
using System;

namespace LanvaLix.Annotation
{
    public class BaseballTeamLoggerBaseballGameAnnotation : SportAnnotation
    {  
        public int NotesCount { get; set; }

        public int FlagsCount { get; set; }

        public int LastLoggedInning { get; set; }

        public bool LastLoggedInningTop { get; set; }

        /// <summary>
        /// Nullable, so a game with no log date holds null instead of a default DateTime.
        /// </summary>
        public DateTime? LogDate { get; set; }
        public string ExternalGameId { get; set; }

        public string ExternalStadium { get; set; }

        public int NonBipClipLength { get; set; }

        public int BipClipLength { get; set; }

        public string[] CopiedDataFields { get; set; }
        public ExternalFileType FileType { get; set; }
    }
}
