/*
 * Annotation data for a logged baseball game: note and flag counts, the last logged inning,
 * external game and stadium identifiers, clip lengths and the names of copied data fields. Its
 * members match PracticeSessionAnnotation, but it derives from SportAnnotation rather than
 * BaseballAnnotation.
 */
using System;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.DataContracts.Annotations
{
    public class BaseballTeamLoggerBaseballGameAnnotation : SportAnnotation
    {
        public int NotesCount { get; set; }
        public int FlagsCount { get; set; }
        public int LastLoggedInning { get; set; }
        public bool LastLoggedInningTop { get; set; }
        /// <summary>
        /// Nullable, so an unset log date stays distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? LogDate { get; set; }
        public string ExternalGameId { get; set; }
        public string ExternalStadium { get; set; }
        public int NonBipClipLength { get; set; }
        public int BipClipLength { get; set; }
        public string[] CopiedDataFields { get; set; }

        /// <summary>
        /// The source file type if this annotation was imported.
        /// </summary>
        public ExternalFileType FileType { get; set; }
    }
}
