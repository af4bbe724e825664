/*
 * Holds the attributes of one alternative rendition from a master playlist's media list. The flags
 * and MediaType are nullable, so an unset attribute stays distinct from false.
 */
using System;

namespace Pelberia.Media.Formats.HLS
{
    public class HLSMedia
    {
        public string Uri { get; set; }
        public string GroupId { get; set; }
        public string Name { get; set; }
        public string Language { get; set; }
        public string AssociatedLanguage { get; set; }
        public bool? Autoselect { get; set; }
        public bool? Default { get; set; }
        public bool? Forced { get; set; }
        public string InstreamId { get; set; }
        public string Characteristics { get; set; }
        public string Channels { get; set; }
        public HLSMediaType? MediaType { get; set; }
    }
}
