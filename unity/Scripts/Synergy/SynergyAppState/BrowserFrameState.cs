using System.Collections.Generic;
using BelvoTo.InternalBackend.Analytics;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// What a browser frame shows: the search, the sorting and the entries selected in it. The
    /// frame itself is the CallbackHandler the browser's controls call.
    /// </summary>
    public class BrowserFrameState : StateHolder<BrowserFrameState>
    {
        public interface ICallbackHandler
        {
            void SetSearchString(string searchString);
            void SetSortMode(ThumbnailSortMode sortMode, bool smallestFirst);
            /// <summary>
            /// Picks the sort mode, or flips its direction when it is already the one in use.
            /// </summary>
            void SetOrToggleSortMode(ThumbnailSortMode sortMode, bool smallestFirstByDefault);
            void GetState(ContentBrowserSetting settings);
            void SetState(ContentBrowserSetting settings);
            void ToggleSidebar(bool visible);
        }

        public ICallbackHandler CallbackHandler;

        public StateField<string> SearchString = new StateField<string>("");
        public StateField<ThumbnailSortMode> SortMode = new StateField<ThumbnailSortMode>(ThumbnailSortMode.Date);
        public StateField<bool> SortSmallestFirst = new StateField<bool>(false);
        public StateField<List<string>> SelectedIds = new StateField<List<string>>(new List<string>());
        public StateField<bool> TrainingMode = new StateField<bool>(false);
    }
}
