/*
 * Annotation data for a practice session, with the same counts, inning position, external
 * identifiers, clip lengths and copied field names as BaseballTeamLoggerBaseballGameAnnotation. A
 * member added to one of the two classes has no counterpart in the other unless it is added there
 * as well.
 */
using System;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.DataContracts.Annotations
{
    public class PracticeSessionAnnotation : BaseballAnnotation
    {
        public int NotesCount { get; set; }
        public int FlagsCount { get; set; }
        public int LastLoggedInning { get; set; }
        public bool LastLoggedInningTop { get; set; }
        public DateTime? LogDate { get; set; }
        public string ExternalGameId { get; set; }
        public string ExternalStadium { get; set; }
        public int NonBipClipLength { get; set; }
        public int BipClipLength { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public string[] CopiedDataFields { get; set; }

        /// <summary>
        /// The source file type if this annotation was imported.
        /// </summary>
        public ExternalFileType FileType { get; set; }
    }
}
