/*
 * Finds the sport id behind an edit reference. It tries the active edit's customer data first,
 * then a team source reference's own id, then a sport-specific playlist type, and returns null if
 * none of these applies.
 */
using Pelberia.Data;
using Pelberia.Editor.Model;
using LanvaLix.Editor;

namespace Pelberia.Editor
{
    public static class EditReferenceExtensions
    {
        public static string TryGetSportId(this EditReferenceBase editRef)
        {
            switch (editRef)
            {
                case EditActiveReference activeReference:
                    // An Edit that is not null and not a ModelState<CustomerEdit> makes this cast
                    // throw instead of giving null.
                    return ((ModelState<CustomerEdit>)activeReference.Edit)?.Data?.Sport?.Id;
                case TeamSourceEditReference teamSourceReference:
                    return teamSourceReference.SportId;
                default:
                    return editRef.PlaylistType is SportSpecificPlaylistType sportType ? sportType.SportId : null;
            }
        }
    }
}
