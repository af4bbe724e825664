/*
 * Text overlay on a clip, stored as a JSON string with its creation time.
 */
using System;

namespace LanvaLix.Editor {

    public class TextOverlay : ApiEntity {
        public DateTime Created { get; set; }
        public string Json { get; set; }
        public DocumentRef Clip { get; set; }
    }

}
