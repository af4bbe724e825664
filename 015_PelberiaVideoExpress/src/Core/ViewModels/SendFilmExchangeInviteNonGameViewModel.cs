/*
 * Lets the user move film-exchange videos that are not games between an excluded list and an
 * included list. The constructor resolves the data service from the Splat locator and starts
 * LoadData, which fills ExcludedVideos newest first by Date. Include and Exclude move one video
 * across and then rebuild the receiving collection as a new sorted instance, so the property
 * change fires. No season or team selection is involved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Splat;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public class SendFilmExchangeInviteNonGameViewModel : ReactiveObject
    {
        /// <summary>
        /// Resolved from the Splat service locator rather than injected through the constructor.
        /// </summary>
        private IDataService _dataService;

        private ObservableCollection<VideoModel> _IncludedVideos = new ObservableCollection<VideoModel>();

        private ObservableCollection<VideoModel> _ExcludedVideos = new ObservableCollection<VideoModel>();

        public SendFilmExchangeInviteNonGameViewModel()
        {
            _dataService = Locator.Current.GetService<IDataService>();

            IncludeCommand = ReactiveCommand.Create<VideoModel>(Include);
            ExcludeCommand = ReactiveCommand.Create<VideoModel>(Exclude);

            // LoadData is async void, so the constructor returns once the fetch is awaited, and
            // ExcludedVideos is filled later.
            LoadData();

        }

        public ICommand ExcludeCommand { get; set; }

        public ICommand IncludeCommand { get; set; }

        public ObservableCollection<VideoModel> IncludedVideos
        {
            get
            {
                return _IncludedVideos;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _IncludedVideos, value);
            }
        }

        public ObservableCollection<VideoModel> ExcludedVideos
        {
            get
            {
                return _ExcludedVideos;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _ExcludedVideos, value);
            }
        }

        private async void LoadData()
        {
            // Cleared before the await so the view shows no list while the fetch runs. A null
            // result keeps it null.
            ExcludedVideos = null;

            var games = await _dataService.GetFilmExchangeNonGames();

            if (games is not null)
            {
                // Sorted by Date, newest first, so the excluded list opens with the most recent
                // videos.
                ExcludedVideos = new ObservableCollection<VideoModel>(
                    games.OrderByDescending(g => g.Date));
            }

            else
            {
                ExcludedVideos = null;
            }
        }

        private void Exclude(VideoModel video)
        {
            // Contains uses the default equality of VideoModel, so only an item already in the
            // included list can be moved.
            if (IncludedVideos.Contains(video))
            {
                IncludedVideos.Remove(video);

                
                // Duplicates are judged by GameID. Unlike the game view model, there is no check
                // against the originally loaded set.
                if (!ExcludedVideos.Any(x => x.GameID == video.GameID))
                {
                    ExcludedVideos.Add(video);
                    // Replacing the collection with a sorted copy raises the property change, so
                    // the view rebinds in date order.
                    ExcludedVideos = new ObservableCollection<VideoModel>(
                        ExcludedVideos.OrderByDescending(v => v.Date));
                }
            }

        }

        private void Include(VideoModel video)
        {
            if (ExcludedVideos.Contains(video))
            {
                ExcludedVideos.Remove(video);

                
                // The GameID check keeps a video with an id that is already included from being
                // added twice.
                if (!IncludedVideos.Any(x => x.GameID == video.GameID))
                {
                    IncludedVideos.Add(video);
                    IncludedVideos = new ObservableCollection<VideoModel>(
                        IncludedVideos.OrderByDescending(v => v.Date));
                }
            }

        }
    }
}
