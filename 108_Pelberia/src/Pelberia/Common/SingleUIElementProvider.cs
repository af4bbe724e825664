/*
 * Generic entry provider that serves one fixed prefab and a list of entries filled by subclasses
 * instead of loading them. Displays are filled through AssignValues, with first true on the
 * initial preparation and false on later updates. No thumbnails are supplied, content is always
 * reported ready, and the provider reports itself as not a real content provider.
 */
#region Usings

using System.Collections.Generic;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using UnityEngine;
using BelvoTo.CSharpUtil;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Synergy.StateManager;
using Synergy.SynergyAppState;

#endregion

namespace Pelberia.Common
{
    public class SingleUIElementProvider<DataType, DisplayType> : GenericEntryProvider<DataType, DisplayType>
        where DataType : SingleElementData
        where DisplayType : SingleElementDisplay<DataType>
    {
        private RectTransform _prefab;
        protected List<DataType> _entries = new List<DataType>();

        public SingleUIElementProvider(RectTransform prefab)
        {
            _prefab = prefab;
        }

        public override RectTransform GetPrefab()
        {
            return _prefab;
        }

        /// <summary>
        /// Returns the live list without copying and never sets errorMessage; an empty list simply
        /// means no entries yet.
        /// </summary>
        protected override List<DataType> GetTypedEntries(ref string errorMessage)
        {
            return _entries;
        }

        protected override void MakeEntryReadyForDisplay(DataType entry, DisplayType display, string[] searchWords,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            placeholderThumbnail = null;
            thumbnailHoldingFile = null;
            display.AssignValues(entry);
        }

        protected override void UpdateEntryDisplay(DataType entry, DisplayType display, string[] searchWords,
            BrowserFrameState state)
        {
            display.AssignValues(entry, false);
        }

        public override bool ContentIsReady()
        {
            return true;
        }

        public override bool IsRealContentProvider()
        {
            return false;
        }
    }
}
