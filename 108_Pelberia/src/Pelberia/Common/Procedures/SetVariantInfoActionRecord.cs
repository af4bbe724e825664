/*
 * Undoable set action that replaces the whole VariantInfos list of a content configuration. The
 * target address is the tracker's undo id chain plus the VariantInfos field, and the new list is
 * computed before the base constructor runs. A given VariantInfo is added, or replaces the entry
 * with the same LanguageCode. If no VariantInfo is given, entries whose LanguageCode equals the
 * bundle name are removed. An empty result is stored as null.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class SetVariantInfoActionRecord : SetActionRecord
    {
        public SetVariantInfoActionRecord(TypeInstanceTracker tracker, string bundleName, VariantInfo newVariantInfo)
            : base(tracker.Window.UndoStack, BuildVariantInfosAddress(tracker), BuildNewVariantInfos(tracker, bundleName, newVariantInfo), typeof(List<VariantInfo>), tracker.Window)
        {
        }


        private static List<string> BuildVariantInfosAddress(TypeInstanceTracker tracker)
        {
            List<string> address = tracker.GetUndoIdChain();
            address.Add(nameof(BaseContentConfiguration.VariantInfos));
            return address;
        }

        private static List<VariantInfo> BuildNewVariantInfos(TypeInstanceTracker tracker, string bundleName, VariantInfo newVariantInfo)
        {
            // The work is done on a copy, so the list the tracker holds now is not changed by
            // building the new one.
            List<VariantInfo> oldList = (tracker.Value as BaseContentConfiguration)?.VariantInfos;
            List<VariantInfo> newList = oldList != null ? new List<VariantInfo>(oldList) : new List<VariantInfo>();
            if (newVariantInfo != null)
            {
                // If the list holds "en" and "fr", a new "fr" entry replaces index 1, while a new
                // "de" entry is added at the end.
                int index = newList.FindIndex(v => v.LanguageCode == newVariantInfo.LanguageCode);
                if (index >= 0)
                {
                    newList[index] = newVariantInfo;
                }
                else
                {
                    newList.Add(newVariantInfo);
                }
            }
            else if (!string.IsNullOrEmpty(bundleName))
            {
                // Every entry whose LanguageCode equals bundleName is removed. If both arguments
                // are null or empty, the list is left as it was.
                newList.RemoveAll(v => v.LanguageCode == bundleName);
            }
            // For example, removing "en" from a list holding only "en" stores null rather than an
            // empty list.
            if (newList.Count <= 0)
            {
                return null;
            }
            return newList;
        }

        /// <summary>
        /// Returns a new copy of _parentAddress, so callers can change it without changing the
        /// record's own address.
        /// </summary>
        protected override List<string> GetElementAddress()
        {
            return new List<string>(_parentAddress);
        }
    }
}
