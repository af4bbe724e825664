/*
 * Abstract base for entities that hold media sources; before it is serialized, it swaps any
 * subclassed MediaSource in its list for a plain MediaSource.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaLix.Editor {
    public abstract class MediaEntity : ApiEntity {

        public List<MediaSource> MediaSources { get; set; }

        /// <summary>
        /// Serializers that honour data-contract callbacks call this hook. It changes the live list
        /// in place, and each replacement copies only MediaIdentifier and SourceType, so both
        /// segment settings are lost for swapped entries.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext ctx) {
            if (MediaSources != null) {
                for (int i = 0; i < MediaSources.Count; i++) {
                    MediaSource mediaSource = MediaSources[i];
                    // The check is an exact type match, so only instances of derived types are
                    // replaced and plain MediaSource entries keep all their fields.
                    if (mediaSource.GetType() != typeof(MediaSource)) {
                        //this causes problems in ios because it doesn't know about subclassed version of MediaSource
                        MediaSources[i] = new MediaSource {
                            MediaIdentifier = mediaSource.MediaIdentifier,
                            SourceType = mediaSource.SourceType,
                        };
                    }
                }
            }
        }

    }
}
