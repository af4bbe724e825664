/*
 * Runs a search box for teams and players alongside league, season, team and player drop-downs.
 * Typing waits 700 ms for a pause and then asks the view model to search. Picking a result clears
 * the text and closes the list. Every drop-down is closed when the view is hidden, and the search
 * popup is capped to the space below the box. OnViewModelChanged needs ViewModel set, and its
 * subscriptions are gathered for Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Data.Core.Plugins;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Controls;
using Pelberia.Views;


namespace Pelberia.Baseball.App.DataFilters
{
    public partial class PlayerFilterView: NavigationViewBase<PlayerFilterViewModel>
    {
        /// <summary>
        /// Loads the markup. The named-control properties below call FindControl on every read, so
        /// they only work after this has run.
        /// </summary>
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
        private global::Avalonia.Controls.CheckBox IncludeInProgressCheckBox => this.FindControl<global::Avalonia.Controls.CheckBox>("IncludeInProgressCheckBox")!;
        private global::Avalonia.Controls.AutoCompleteBox autoCompleteControl => this.FindControl<global::Avalonia.Controls.AutoCompleteBox>("autoCompleteControl")!;
        private global::Avalonia.Controls.Grid SearchControlsGrid => this.FindControl<global::Avalonia.Controls.Grid>("SearchControlsGrid")!;
        private Pelberia.Controls.WatermarkDropDown leaguesDropDown => this.FindControl<Pelberia.Controls.WatermarkDropDown>("leaguesDropDown")!;
        private Pelberia.Controls.WatermarkDropDown seasonsDropDown => this.FindControl<Pelberia.Controls.WatermarkDropDown>("seasonsDropDown")!;
        private Pelberia.Controls.SearchDropDown teamsDropDown => this.FindControl<Pelberia.Controls.SearchDropDown>("teamsDropDown")!;
        private Pelberia.Controls.SearchDropDown playersDropDown => this.FindControl<Pelberia.Controls.SearchDropDown>("playersDropDown")!;

        /// <summary>
        /// Name of the popup part inside the search box's template, read once the template is
        /// applied.
        /// </summary>
        private const string PopupProperty = "PART_Popup";

        /// <summary>
        /// Shows a real result as its own text. A dummy result shows a message chosen by its error
        /// instead.
        /// </summary>
        public static IValueConverter SearchResultConverter { get; } = new FuncValueConverter<TeamOrPlayerSearchResult, string>(ConvertResult);

        /// <summary>
        /// Red only for a dummy result whose error is not None; everything else, including a value
        /// that is not a search result, is gray.
        /// </summary>
        public static IValueConverter SearchResultBorderBrushConverter { get; } = new FuncValueConverter<object, IBrush>(ConvertResultToBrush);

        public static IValueConverter SearchPlayerConverter { get; } = new FuncValueConverter<string, string>(txt => string.Format(Master.SearchPlayer, txt));

        public static IValueConverter SelectPlayerConverter { get; } = new FuncValueConverter<string, string>(txt => string.Format(Master.SelectPlayer, txt));

        /// <summary>
        /// Cancels the pending 700 ms wait when newer text arrives.
        /// </summary>
        private CancellationTokenSource _loadDataSource;
        /// <summary>
        /// Cancels the search that is still running when a newer one starts.
        /// </summary>
        private CancellationTokenSource _delaySource;
        private IDisposable _disposable;
        private Popup _popup;
        /// <summary>
        /// Text of the last picked result, so the populate call caused by that text is not run as a
        /// new search.
        /// </summary>
        private string _lastSelection;
        /// <summary>
        /// Set while the pointer is down on the search box, so a pick made during the press waits
        /// for the release.
        /// </summary>
        private bool _pointerPressed;
        private bool _closeOnRelease;

        public PlayerFilterView(): base()
        {
            InitializeComponent();

            IncludeInProgressCheckBox.IsVisible = false;

            TempHacks.InitMaxHeightDefaultHack(this);
            TempHacks.InitTabKeyHack(this);

            // Disables the other search controls while the result list is open; the change is
            // throttled through ThrottleOnUIMiddle.
            autoCompleteControl.GetObservable(AutoCompleteBox.IsDropDownOpenProperty)
                .ThrottleOnUIMiddle()
                .Subscribe(v => SearchControlsGrid.IsEnabled = !autoCompleteControl.IsDropDownOpen);

            this.GetObservable(IsVisibleProperty)
                .Where(w => !w)
                .Subscribe(_ => CloseAllDropDowns());

            // Any drop-down that opens while the view is hidden is closed again at once.
            this.WhenAnyValue(
                    vm => vm.autoCompleteControl.IsDropDownOpen,
                    vm => vm.leaguesDropDown.IsDropDownOpen,
                    vm => vm.seasonsDropDown.IsDropDownOpen,
                    vm => vm.teamsDropDown.IsDropDownOpen,
                    vm => vm.playersDropDown.IsDropDownOpen)
                .Where(w => !IsVisible)
                .Subscribe(_ => CloseAllDropDowns());
        }

        public static bool IsPlayerSearchVisible => true;

        /// <summary>
        /// Disposes the subscriptions collected in OnViewModelChanged; a second call does nothing,
        /// because the field is set to null.
        /// </summary>
        public void Dispose()
        {
            _disposable?.Dispose();
            _disposable = null;
        }

        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            // Inside a MultiPracticeView, the in-progress checkbox stays hidden.
            var multyGameView = this.GetLogicalAncestors().OfType<MultiPracticeView>().FirstOrDefault();
            if (multyGameView != null)
            {
                IncludeInProgressCheckBox.IsVisible = false;
            }

            base.OnAttachedToLogicalTree(e);
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();

            autoCompleteControl.AsyncPopulator = PopulateAsync;

            autoCompleteControl.SelectionChanged += AutoCompleteControlOnSelectionChanged;
            // Tunnel routing, with handled events included, sets the flag even if a child control
            // marks the press as handled.
            autoCompleteControl.AddHandler(PointerPressedEvent, (_, _) => _pointerPressed = true, RoutingStrategies.Tunnel, true);
            autoCompleteControl.AddHandler(PointerReleasedEvent, (_, _) =>
            {
                _pointerPressed = false;
                if (_closeOnRelease)
                {
                    _closeOnRelease = false;
                    CloseAfterSelection();
                }
            }, RoutingStrategies.Tunnel, true);

            // Collects the subscriptions below so that Dispose can release them together.
            var cd = new CompositeDisposable();
            _disposable = cd;

            // Take(1) captures the popup only on the first template application.
            Observable.FromEventPattern<TemplateAppliedEventArgs>(autoCompleteControl, nameof(TemplateApplied))
                .Take(1)
                .Subscribe(v =>
                {
                    _popup = v.EventArgs.NameScope.Get<Popup>(PopupProperty);
                    if (_popup != null)
                    {
                        Observable.FromEventPattern(_popup, nameof(Popup.Opened))
                            .Subscribe(a =>
                            {
                                PopupOpened(a.Sender as Popup);
                            })
                            .DisposeWith(cd);
                    }
                });

            // Whenever the list closes, for any reason, the typed text is cleared.
            autoCompleteControl
                .GetObservable(AutoCompleteBox.IsDropDownOpenProperty)
                .Where(v => !v)
                .Subscribe(_ => ClearAfterSearchFinish())
                .DisposeWith(cd);

            // Opens the player list when the view model asks for a player, but only while visible
            // and using a local data source.
            ViewModel.WhenAnyValue(@_ => @_.NeedChoosePlayer)
                .Where(needChoosePlayer =>
                    needChoosePlayer &&
                    IsVisible &&
                    ViewModel.Model?.DataSourceFilter.DataSourceType == DataSourceType.Local)
                .Subscribe(a =>
                {
                    playersDropDown.IsDropDownOpen = true;
                })
                .DisposeWith(cd);
        }

        private static string ConvertResult(TeamOrPlayerSearchResult result)
        {
            // A null result shows the unknown-error message.
            if (result is not { } value)
            {
                return Master.PlayerSearchUnknownError;
            }

            if (value.IsDummyResult)
            {
                return value.Error switch
                {
                    TeamPlayerSearchError.None => Master.NoResultsFound,
                    TeamPlayerSearchError.Network => Master.PlayerSearchNetworkError,
                    TeamPlayerSearchError.SearchBasedOnSelection => Master.ResultsBasedOnSelection,
                    _ => Master.PlayerSearchUnknownError
                };
            }

            return value.ToString();
        }

        private static IBrush ConvertResultToBrush(object result)
        {
            if (result is not TeamOrPlayerSearchResult value)
            {
                return Brushes.Gray;
            }

            return value.IsDummyResult && value.Error != TeamPlayerSearchError.None ? Brushes.Red : Brushes.Gray;
        }

        private void CloseAllDropDowns()
        {
            autoCompleteControl.IsDropDownOpen = false;
            leaguesDropDown.IsDropDownOpen = false;
            seasonsDropDown.IsDropDownOpen = false;
            teamsDropDown.IsDropDownOpen = false;
            playersDropDown.IsDropDownOpen = false;
        }

        /// <summary>
        /// Called by the search box for each text change. Text equal to the last pick stops all
        /// pending work and returns nothing. Otherwise each call cancels the previous wait, so only
        /// the last text typed within 700 ms gets past Task.Delay; the earlier calls end with a
        /// cancellation. For example, "ab" followed by "abc" after 300 ms searches only "abc". A
        /// new search also cancels one still running.
        /// </summary>
        private async Task<IEnumerable<object>> PopulateAsync(string searchText, CancellationToken cancellationToken)
        {
            if (_lastSelection == searchText)
            {
                _delaySource?.Cancel();
                _loadDataSource?.Cancel();
                return Enumerable.Empty<object>();
            }

            _delaySource?.Cancel();
            _delaySource = new CancellationTokenSource();

            await Task.Delay(TimeSpan.FromMilliseconds(700), _delaySource.Token);

            _loadDataSource?.Cancel();
            _loadDataSource = new CancellationTokenSource();
            return await ViewModel.SearchTeamsAndPlayers(searchText, _loadDataSource.Token);
        }

        private void AutoCompleteControlOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Must run before the text is cleared, or null would be stored instead of the chosen text.
            // The text is cleared and the list closed after the selection has reached the view model:
            // clearing the text clears the box's selected item, which the binding would pass on instead.
            // A result picked by the pointer closes the list once the button is released over it: closed between
            // press and release, the list kept the pointer, and the next click anywhere went to it.
            _lastSelection = autoCompleteControl.Text;
            if (_pointerPressed)
                _closeOnRelease = true;
            else
                CloseAfterSelection();
        }

        /// <summary>
        /// Posting defers the clearing and closing until the current selection or release handling
        /// has returned.
        /// </summary>
        private void CloseAfterSelection()
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                ClearAfterSearchFinish();
                autoCompleteControl.IsDropDownOpen = false;
            });
        }

        private void ClearAfterSearchFinish()
        {
            // Clearing the text also empties the box's selected item, so this must come after the
            // selection has reached the view model.
            autoCompleteControl.Text = null;
        }

        private void PopupOpened(Popup popup)
        {
            // Without a TopLevel, no window bounds are available to measure against, so nothing is
            // changed.
            if (autoCompleteControl.GetVisualRoot() is not TopLevel root)
            {
                return;
            }

            // A list opened while the view is not effectively visible is closed, yet its height is
            // still capped below.
            if (!IsEffectivelyVisible)
            {
                autoCompleteControl.IsDropDownOpen = false;
            }

            var control = autoCompleteControl;

            // Converts the box's bottom-left corner from its parent's coordinates into window
            // coordinates.
            var topLeft = (control.Parent as Visual).TransformPoint(control.Bounds.BottomLeft, root);

            // Space left between the bottom of the box and the bottom of the window. For example,
            // a window bottom of 800 and a box bottom of 650 give a MaxHeight of 150. A box at or
            // below the window's bottom gives 0 or less, and the full window height is used.
            var bottomEdge = root.Bounds.Bottom - topLeft.Y;

            popup.MaxHeight = bottomEdge > 0
                ? bottomEdge
                : root.Bounds.Height;
        }
    }
}
