/*
 * Turns editor clips into playlist row view models for one edit. The factory's default sports
 * adapter processes the edit, then each clip wrapped as a CustomerClipState, and the row factory
 * builds one row from each state and the edit.
 */
using Pelberia.Data;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Services
{
    public class ContentHelper : IContentHelper
    {
        private readonly ISportsContentAdapterFactory _sportsContentAdapterFactory;
        private readonly IPlaylistRowFactory _playlistRowFactory;

        public ContentHelper(ISportsContentAdapterFactory sportsContentAdapterFactory,
                             IPlaylistRowFactory playlistRowFactory)
        {
            _sportsContentAdapterFactory = sportsContentAdapterFactory;
            _playlistRowFactory = playlistRowFactory;
        }

        public IEnumerable<CustomerClipRowBaseViewModel> GetCustomerClipRowsFromClips(IEnumerable<EditorClip> clips, CustomerEditState edit)
        {
            // A null clip sequence yields null rather than an empty array, and no adapter is
            // fetched.
            if (clips == null) return null;
            var sportsAdapter = _sportsContentAdapterFactory.GetDefault();
            // The edit goes through the adapter before any clip state does.
            sportsAdapter.Process(edit);

            // ToArray builds every row now, in clip order, rather than again on each enumeration.
            return clips.Select(c =>
            {
                var s = new CustomerClipState(c);
                sportsAdapter.Process(s);
                return _playlistRowFactory.Create(s,edit);
            }).ToArray();
        }
    }
}
