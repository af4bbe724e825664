/*
 * Builds the lowercase text that search matches against for a new-space entry: the display title,
 * a space, then the description if present.
 */
using System.Text;
using BelvoTo.ContentSystem.GenericBrowser;

namespace Pelberia.Common
{
    public class NewSpaceDataEntry : GenericFileEntry
    {
        /// <summary>
        /// One static builder shared by all entries and cleared at the start of each build.
        /// </summary>
        private static StringBuilder _sb = new StringBuilder();
        
        protected override void BuildSearchString()
        {
            _sb.Clear();
            
            
            _sb.Append(FileInfo.GetDisplayTitle());
            _sb.Append(" ");
            if(FileInfo.MetaData?.Description != null)
                _sb.Append(FileInfo.MetaData.Description);
            
            // Example: title "Lab" with no metadata yields "lab ".
            SearchString = _sb.ToString().ToLower();
        }
    }
}
