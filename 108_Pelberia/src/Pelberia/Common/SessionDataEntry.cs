/*
 * Wraps a matchmaking RoomEntry as a browser entry. Init copies title, space, creator and creation
 * time from the lobby properties and the session name from the room, then builds a lowercase
 * search string. The StringBuilder is static and shared by every instance.
 */
using System;
using System.Text;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.Multiplayer;

namespace Pelberia.Common 
{
    public class SessionDataEntry : BaseDataEntry
    {

        /// <summary>
        /// Values for these keys are appended to the search string in this order, after the room
        /// name.
        /// </summary>
        private static string[] _propKeys = new string[]{"DisplayName", "ContentSpaceName", "CreatorName"};
        private static StringBuilder _sb = new StringBuilder();
        private RoomEntry _roomEntry;
        public RoomEntry RoomEntry { get { return _roomEntry; } }
        public string Title;        // comes from lobby property
        public string Space;        // comes from lobby property
        public string Creator;      // comes from lobby property
        public string SessionName;  // comes from room entry
        public DateTime CreatedUTC; // comes from lobby property
        public BackendFileInfo ThumbnailFile;

        public virtual void Init(RoomEntry roomEntry, Vector2 size)
        {
            base.Init(size);
            _roomEntry = roomEntry;

            // When LobbyProperties is null, ?. skips the lookup and the field keeps its value,
            // which is null on a new entry.
            _roomEntry.LobbyProperties?.TryGetValue("DisplayName", out Title);
            _roomEntry.LobbyProperties?.TryGetValue("ContentSpaceName", out Space);
            _roomEntry.LobbyProperties?.TryGetValue("CreatorName", out Creator);

            string createdString = null;
            _roomEntry.LobbyProperties?.TryGetValue("CreatedUTC", out createdString);
            // A missing or unparseable timestamp falls back to the time Init runs.
            if (string.IsNullOrEmpty(createdString) || !DateTime.TryParse(createdString, out CreatedUTC))
            {
                CreatedUTC = DateTime.UtcNow;
            }

            SessionName = _roomEntry.Name;

            BuildSearchString();
        }

        private void BuildSearchString()
        {
            _sb.Clear();
            _sb.Append(_roomEntry.Name);
            foreach (var key in _propKeys)
            {
                string value;
                if (_roomEntry.LobbyProperties?.TryGetValue(key, out value) == true)
                {
                    _sb.Append(" ");
                    _sb.Append(value);
                }
            }
            // Example: room "Room1" with DisplayName "Demo" and no other keys gives "room1 demo".
            // ToLower uses the current culture.
            SearchString = _sb.ToString().ToLower();
        }

        public override string GetUniqueId()
        {
            // Appends "True" or "False", so the id changes once a thumbnail is attached, e.g.
            // "Room1False" becomes "Room1True".
            return SessionName + (ThumbnailFile != null);
        }
    }
}
