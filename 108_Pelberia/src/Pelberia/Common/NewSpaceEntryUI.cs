/*
 * Displays one new-space template in the browser, showing its title and description, and reports a
 * launch click through the callback the provider assigned. The provider calls AssignValues and
 * HighlightSearchTerms each time the row is prepared or updated.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.GenericBrowser;

namespace Pelberia.Common
{
    public class NewSpaceEntryUI : BaseEntryUI
    {
        [SerializeField] private Button _launchBtn;
        [SerializeField] private TMP_Text _spaceName;
        [SerializeField] private TMP_Text _description;

        private NewSpaceDataEntry _spaceDataEntry;

        private Action<NewSpaceDataEntry, Sprite> _selectSpaceAction;

        /// <summary>
        /// The launch listener is added once here; AssignValues only replaces the data and callback
        /// it later reads.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _launchBtn.onClick.AddListener(LaunchNewSpace);
        }

        /// <summary>
        /// Overwrites the stored entry and callback each call; a missing MetaData leaves the
        /// description empty.
        /// </summary>
        public void AssignValues(NewSpaceDataEntry data, Action<NewSpaceDataEntry, Sprite> selectSpaceAction, bool first = true)
        {
            _spaceDataEntry = data;
            _selectSpaceAction = selectSpaceAction;
            _spaceName.text = _spaceDataEntry.FileInfo.GetDisplayTitle();
            _description.text = _spaceDataEntry.FileInfo.MetaData?.Description;
        }

        private void LaunchNewSpace()
        {
            Debug.Log("LaunchNewSpace ");
            // Sends the stored entry and the base class sprite; AssignValues must have run first.
            _selectSpaceAction.Invoke(_spaceDataEntry, _sprite);
        }
        
        /// <summary>
        /// Highlights search terms in files as found by provider.
        /// </summary>
        /// <param name="searchWords"></param>
        public override void HighlightSearchTerms(string[] searchWords)
        {
            // Base highlighting runs first, then the title and description texts are marked.
            base.HighlightSearchTerms(searchWords);
            // Highlight title and description
            HighlightWordsInTMP(_spaceName, searchWords);
            HighlightWordsInTMP(_description, searchWords);
        }
    }
}
