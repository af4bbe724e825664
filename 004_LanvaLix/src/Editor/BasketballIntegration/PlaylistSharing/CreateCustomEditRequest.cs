/*
 * Request to build a named custom edit from shared clips, sent to a list of recipients on behalf
 * of a creator.
 */
using System.Collections.Generic;

namespace LanvaLix.Editor.BasketballIntegration.PlaylistSharing {

    public class CreateCustomEditRequest {

        public List<BasicMonikerRef> Recipients { get; set; }

        public string EditName { get; set; }

        public List<SharedPlaylistClip> Clips { get; set; }

        public BasicMonikerRef Creator { get; set; }

    }
}
