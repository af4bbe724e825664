/*
 * Matches JSON editor trackers against a search term split into words. Each new term increments a
 * generation number, and trackers cache their match result with the generation it was computed
 * for, so results are recomputed lazily only after the term changes. Listeners are told through
 * OnResultsChanged.
 */
using System;
using System.Text;
using Pelberia.Common.Procedures;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.JsonEditor
{
    
    public class SearchHandler
    {
        public event Action OnResultsChanged;
        
        private JsonSearchField _searchField;

        private JsonEditorManager _manager;

        private string _searchTerm = "";

        /// <summary>
        /// Taken from the editor's live player when the handler is built and used for every match
        /// check afterwards.
        /// </summary>
        private readonly ProcedurePlayer _player;

        private int _searchGeneration = 0;

        private string[] _latestSearchWords;

        private StringBuilder _searchBuilder = new StringBuilder();
        
        public string CurrentSearchTerm => _searchTerm;
        
        public JsonSearchField SearchField => _searchField;
        
        /// <summary>
        /// Requires the search field to be set, since SearchField is read without a null check.
        /// </summary>
        public bool ReadyToSearch => SearchField.SearchActive && !string.IsNullOrWhiteSpace(_searchTerm);
        
        public SearchHandler(JsonEditorManager manager)
        {
            _manager = manager;
            _player = _manager.Editor.CurrentLivePlayer;
        }

        public void AllowFreshSelection(bool allow)
        {
            if(_manager != null)
            {
                _manager.FreshSelectBlocked = !allow;
            }
        }
        
        
        /// <summary>
        /// Incrementing the generation invalidates every tracker's cached result, even when notify
        /// is false.
        /// </summary>
        public void UpdateSearchTerm(string newSearchTerm, bool notify = true)
        {
            _searchGeneration++;
            

            _searchTerm = newSearchTerm;
            _latestSearchWords = SearchUtility.GetActualSearchWords(newSearchTerm);
            if (notify)
            {
                OnResultsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Every search word must appear in the tracker's search string, ignoring case; an empty
        /// string or a non-searchable tracker never matches.
        /// </summary>
        private bool IsAMatch(ProcedurePlayer player, TypeInstanceTracker tracker, string[] searchWords)
        {
            if(tracker.CustomAttributes.NotSearchable)
            {
                return false;
            }
            
            // The shared builder is reused for each tracker, so it is cleared before the prefab
            // appends the search text.
            _searchBuilder.Clear();
            tracker.Prefab.GetSearchString(player,tracker, ref _searchBuilder);
            var searchString = _searchBuilder.ToString();
            
            if (string.IsNullOrEmpty(searchString))
            {
                return false;
            }

            foreach (var searchWord in searchWords)
            {
                if (!searchString.Contains(searchWord,StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        public void SetSearchField(JsonSearchField searchField)
        {
            _searchField = searchField;
        }

        public void EndSearch()
        {
            OnResultsChanged?.Invoke();
        }

        public bool CheckForSearchMatch(TypeInstanceTracker tracker)
        {
            if (!ReadyToSearch)
            {
                return false;
            }

            // A tracker already checked in this generation returns its cached result without
            // rebuilding its search string.
            if (tracker.SearchGenerationUpdated == _searchGeneration)
            {
                return tracker.CachedSearch;
            }

            tracker.SearchGenerationUpdated = _searchGeneration;
            tracker.CachedSearch = IsAMatch(_player,tracker, _latestSearchWords);
            return tracker.CachedSearch;
        }
    }
}
