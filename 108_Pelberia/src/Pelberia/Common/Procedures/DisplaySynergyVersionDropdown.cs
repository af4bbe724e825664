/*
 * Offers Synergy version choices as int arrays. The list is the suggested versions, plus the
 * currently stored version when it is not among them, sorted with VersionCompare and shown as
 * dotted strings.
 */
using System.Linq;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A dropdown for selecting Synergy version numbers from valid ones.
    /// </summary>
    public class DisplaySynergyVersionDropdown : DisplayGenericDropdown<int[], int[]>
    {
        protected override async void RefreshOptions()
        {
            // null when nothing is stored or the value is not an int[]; in that case the list is
            // just the suggestions.
            int[] currentlySelectedVersion = _tracker.Value as int[];

            var suggestedVersions = ProcedureVersioningUtils.GetSuggestedVersionChoices();

            if (currentlySelectedVersion != null)
            {
                // Matching uses VersionCompare == 0 rather than array reference equality. A stored
                // [2, 1, 0] that is not suggested is appended, so the current value stays
                // selectable.
                bool found = suggestedVersions.Find(v => ApplicationInformationUtility.VersionCompare(v, currentlySelectedVersion) == 0) != null;
                if (found == false)
                {
                    suggestedVersions.Add(currentlySelectedVersion);
                }
            }

            // VersionCompare also orders the list, so an appended version lands in its sorted
            // place.
            suggestedVersions.Sort(ApplicationInformationUtility.VersionCompare);

            // Option equality uses the same VersionCompare rule, so an equal array matches the
            // selected option.
            DoRefreshOptions(suggestedVersions, 
                GetVersionString,
                s => s, 
                (v1, v2) => ApplicationInformationUtility.VersionCompare(v1, v2) == 0);
        }

        string GetVersionString(int[] version)
        {
            if (version is null)
            {
                return null;
            }

            // For example, [1, 4, 2] becomes "1.4.2".
            return string.Join(".", version);
        }
    }
}
