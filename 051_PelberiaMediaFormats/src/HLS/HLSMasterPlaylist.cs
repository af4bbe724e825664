/*
 * Models an HLS master playlist as three lists: variant streams, alternative media renditions and
 * session data entries. The constructor creates all three empty, so callers can add to them
 * without a null check. Title is not a stored field but a view over the session data list: it
 * reads and writes, through the two helpers, the entry whose DataId is
 * HLSConstants.SESSIONDATA_DATAID_TITLE.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Media.Formats.HLS
{
    public class HLSMasterPlaylist : HLSPlaylist
    {
        public List<HLSVariant> Variants { get; set; }
        public List<HLSMedia> Medias { get; set; }
        public List<HLSSessionDataEntry> SessionData { get; set; }

        public string Title
        {
            get
            {
                return GetSessionDataValue(HLSConstants.SESSIONDATA_DATAID_TITLE);
            }
            set
            {
                SetSessionDataValue(HLSConstants.SESSIONDATA_DATAID_TITLE, value);
            }
        }

        public HLSMasterPlaylist()
        {
            Variants = new List<HLSVariant>();
            Medias = new List<HLSMedia>();
            SessionData = new List<HLSSessionDataEntry>();
        }

        /// <summary>
        /// Returns the Value of the first entry with a matching DataId, or null when none matches.
        /// An existing entry whose Value is null also gives null, so callers can't tell the two
        /// cases apart.
        /// </summary>
        public string GetSessionDataValue(string dataId)
        {
            HLSSessionDataEntry entry = SessionData.FirstOrDefault(sd => sd.DataId == dataId);
            if (entry == null)
                return null;
            else
                return entry.Value;
        }

        /// <summary>
        /// Changes the first matching entry in place, removes it, or appends a new one. It never
        /// adds a second entry for a DataId it already finds.
        /// </summary>
        public void SetSessionDataValue(string dataId, string value)
        {
            HLSSessionDataEntry entry = SessionData.FirstOrDefault(sd => sd.DataId == dataId);
            if (entry != null)
            {
                // An entry that still has a Uri is kept with a null Value, because removing it
                // would also drop its Uri.
                if (value == null && entry.Uri == null)
                {
                    SessionData.Remove(entry);
                }
                else
                {
                    entry.Value = value;
                }
            }
            else
            {
                // Setting null for a DataId that has no entry does nothing.
                if (value != null)
                {
                    entry = new HLSSessionDataEntry() { DataId = dataId, Value = value };
                    SessionData.Add(entry);
                }
            }
        }
    }
}
