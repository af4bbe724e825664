/*
 * Compares playlist items by their Uri and optional range start and end, going through GetHashCode
 * for both equality and hashing.
 */
using Pelberia.VideoPlayer.Core;

using System.Collections.Generic;

namespace Pelberia.Editor.View.Media
{
    public class PlaylistItemComparer : EqualityComparer<PlaylistItem>
    {
        #region Methods

        public override bool Equals(PlaylistItem x, PlaylistItem y)
        {
            if (x is null || y is null)
            {
                return false;
            }

            return GetHashCode(x) == GetHashCode(y);
        }

        public override int GetHashCode(PlaylistItem obj)
        {
            if (obj is null)
            {
                return -1;
            }

            // Hashes are combined with XOR, and a missing range bound adds 0, so an item without a
            // range hashes as its Uri alone.
            return obj.Uri.GetHashCode()
                ^ (obj.RangeStartTime?.GetHashCode() ?? 0)
                ^ (obj.RangeEndTime?.GetHashCode() ?? 0);
        }

        #endregion
    }
}
