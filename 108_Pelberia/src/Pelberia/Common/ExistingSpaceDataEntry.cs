/*
 * Builds the lowercase text that search is matched against for a space entry: the display title, a
 * space, and then the metadata description when one exists, using one static builder cleared on
 * each call.
 */
using System.Text;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;

namespace Pelberia.Common
{
    public class ExistingSpaceDataEntry : GenericFileEntry
    {
        private static StringBuilder _sb = new StringBuilder();

        protected override void BuildSearchString()
        {
            _sb.Clear();
            _sb.Append(FileInfo.GetDisplayTitle());
            _sb.Append(" ");
            if (FileInfo.MetaData?.Description != null)
            {
                _sb.Append(FileInfo.MetaData.Description);
            }
            SearchString = _sb.ToString().ToLower();
        }
    }
}
