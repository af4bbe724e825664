/*
 * Dropdown for picking an equipment category from a fixed table. Each key is the label shown to
 * the user, and its value is what gets written through the tracker.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Common.Procedures
{
    public class DisplayEquipmentCategoryDropdown : DisplayGenericDropdown<string, string>

    {
        private static readonly Dictionary<string, string> EquipmentCategories = new()
        {
            { "Hat", "|sxr|avatar|hat" },
            { "Glasses", "|sxr|avatar|glasses" },
            { "Gloves", "|sxr|avatar|gloves" },
            { "Cloth", "|sxr|avatar|shirt" },
            { "Ear protection", "|sxr|avatar|earmuffs" },
            { "Face protection", "|sxr|avatar|mask" },
            { "Face shape", "|sxr|avatar|facestructure" },
            { "Hair", "|sxr|avatar|hair" },
            { "Eyes", "|sxr|avatar|eyes" },
            { "Beard", "|sxr|avatar|beard" },
            { "Harness or vest", "|sxr|avatar|vest" },
            { "Suit", "|sxr|avatar|suit" },
            { "Under glove", "|sxr|avatar|underglove" },
            { "Footwear", "|sxr|avatar|shoes"}
        };

        protected override void SetValue(string value)
        {
            // An empty selection is stored as null rather than as an empty string, using the
            // tracker's recorded set action.
            _tracker.RecordAndPerformSetAction(string.IsNullOrEmpty(value) ? null : value);
        }

        protected override void RefreshOptions()
        {
            // Labels are the table keys unchanged, and each label maps back to its table value by
            // dictionary lookup.
            DoRefreshOptions(EquipmentCategories.Keys.ToList(), (string s) => { return s; }, (s) => { return EquipmentCategories[s]; });
        }
    }
}
