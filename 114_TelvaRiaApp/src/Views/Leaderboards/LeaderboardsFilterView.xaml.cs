/*
 * Filter view that rearranges the division and conference controls according to the selected
 * league. After loading its XAML, it creates the positioner and keeps RootGrid's width equal to
 * RootScroll's width whenever the scroll viewer's bounds change. It copies a
 * LeaderboardsFilterViewModel DataContext into ViewModel. Each view-model change drops the
 * previous league subscription and subscribes to the new selection, putting conference first when
 * the league id calls for it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Model.Extensions;
using Pelberia.Views;
using System;
using System.Reactive.Linq;

namespace TelvaRia.App.Views.Leaderboards
{
    public class LeaderboardsFilterView : NavigationViewBase<LeaderboardsFilterViewModel>
    {
        private readonly LeaderboardsControlPositioner _controlsPositioner;
        private IDisposable _leagueSubscription;

        public LeaderboardsFilterView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because the positioner looks up the controls
            // and reads their grid cells when it is constructed.
            _controlsPositioner = new LeaderboardsControlPositioner(this);
            this.DataContextChanged += OnDataContextChanged;

            var rootScroll = this.FindControl<ScrollViewer>("RootScroll");
            var rootGrid = this.FindControl<Grid>("RootGrid");

            rootScroll.GetObservable(Visual.BoundsProperty)
                      .Subscribe(_ =>
                      {
                          rootGrid.Width = rootScroll.Bounds.Size.Width;
                      });
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void OnDataContextChanged(object sender, EventArgs e)
        {
            // A DataContext of any other type sets ViewModel to null, which ends the league
            // subscription.
            this.ViewModel = this.DataContext as LeaderboardsFilterViewModel;
        }

        protected override void OnViewModelChanged()
        {
            SubscribeOnLeagueChanges();
        }

        private void SubscribeOnLeagueChanges()
        {
            // Disposing first keeps the previous view model's selection from still moving the
            // controls.
            _leagueSubscription?.Dispose();
            _leagueSubscription = null;
            if (ViewModel == null)
                return;
            // ViewModel is not null from here on; a null or mismatched DataContext returns above.
            _leagueSubscription = ViewModel.Leagues.WhenAnyValue(l => l.Selected)
                .Subscribe(league =>
                    {
                        // When no league is selected, the controls go back to their original
                        // cells.
                        var conferenceFirst = league?.Id.ShouldSwapDivisionsAndConferences() ?? false;
                        _controlsPositioner.UpdatePosition(conferenceFirst);
                    });
        }
    }
}
