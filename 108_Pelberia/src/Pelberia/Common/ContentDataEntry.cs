/*
 * Builds a lower-case search string for a content file from its display title followed by its
 * tags, leaving out valid internal tags.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.ContentSystem.DataManagement.Memory;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.Synergy.Shared.UI;

namespace Pelberia.Common
{
    public class ContentDataEntry : GenericFileEntry
    {
        private static StringBuilder _sb = new StringBuilder();

        protected override void BuildSearchString()
        {
            // One static builder is reused by every entry.
            _sb.Clear(); //to avoid garbage

            _sb.Append(FileInfo.GetDisplayTitle());
            _sb.Append(" ");
            if (FileInfo.tags != null)
            {
                foreach (var tag in FileInfo.tags)
                {
                    if (!TagDefinitions.IsValidInternalTag(tag))
                    {
                        _sb.Append(" ");
                        _sb.Append(tag);
                    }
                }
            }

            // Example: title "Pump Room" with tags ["Demo"] gives "pump room  demo", with two
            // spaces because one follows the title and one precedes each tag.
            SearchString = _sb.ToString().ToLower();
        }
    }
}
