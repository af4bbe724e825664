/*
 * Code-behind for a practice-session screen that links two autocomplete boxes, one for players and
 * teams and one for labels, to the view model's selection commands. It also exposes static
 * converters that the markup uses for search-result text and colours and for adaptive sizes. The
 * constructor loads the markup, finds the named controls and builds one menu-support behavior per
 * box. Each view model change then drops the old subscriptions and attaches fresh ones. Both
 * populators share one debounce token source, and most layout sizes are worked out by
 * PracticeViewLayout.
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
using Avalonia.Data.Converters;
using Avalonia.Media;
using Serilog;
using Pelberia.Baseball.App.Practice;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls.Behaviors;
using Pelberia.Controls.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.Practice
{
    public partial class PracticeView : NavigationViewBase<IPracticeViewModel>
    {
        /// <summary>
        /// Fixed item height used when the view is in single-column layout; in multi-column layout
        /// item height is computed and floored at the minimum below.
        /// </summary>
        private const int SingleColumnLayoutItemHeight = 370;
        private const int MultiColumnLayoutItemMinHeight = 122;

        /// <summary>
        /// Replaced on every populate call, like the delay source below.
        /// </summary>
        private CancellationTokenSource? _loadDataSource;
        /// <summary>
        /// Shared by both populators, so a keystroke in either box cancels a debounce still waiting
        /// in the other one.
        /// </summary>
        private CancellationTokenSource? _delaySource;
        /// <summary>
        /// Holds everything tied to the current view model; it is disposed and rebuilt on each view
        /// model change and stays null while there is no view model.
        /// </summary>
        private CompositeDisposable? _disposables;
        /// <summary>
        /// Created once in the constructor, then attached and detached per view model rather than
        /// rebuilt.
        /// </summary>
        private readonly AutoCompleteBoxMenuSupportBehavior _autoCompleteBehavior;
        private readonly AutoCompleteBoxMenuSupportBehavior _labelsAutoCompleteBehavior;

        private AutoCompleteBox autoComplete;
        private AutoCompleteBox labelsAutoComplete;
        private WrapPanel wrapPanel;

        /// <summary>
        /// Avalonia's FindControl returns null for a name it cannot find, which is why
        /// OnViewModelChanged checks each box for null.
        /// </summary>
        private void InitializeComponent()
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            autoComplete = this.FindControl<AutoCompleteBox>("autoComplete");
            labelsAutoComplete = this.FindControl<AutoCompleteBox>("labelsAutoComplete");
            wrapPanel = this.FindControl<WrapPanel>("wrapPanel");
        }

        public PracticeView()
        {
            // Must run first, because the behaviors below are built from the controls it looks up.
            InitializeComponent();

            _autoCompleteBehavior = new AutoCompleteBoxMenuSupportBehavior(autoComplete);
            _labelsAutoCompleteBehavior = new AutoCompleteBoxMenuSupportBehavior(labelsAutoComplete);

            // The property observable yields its current value on subscription; Skip(1) drops that
            // value so only later height changes force an arrange pass.
            wrapPanel.GetObservable(WrapPanel.ItemHeightProperty)
                .Skip(1)
                .Subscribe(h => wrapPanel.Arrange(default));
        }

        protected override void OnViewModelChanged()
        {
            // Disposing first detaches the behaviors and ends the old view model's subscriptions
            // before anything new is attached; with a null view model the view is left with
            // nothing attached.
            _disposables?.Dispose();
            _disposables = null;

            if (ViewModel == null)
            {
                return;
            }

            if (autoComplete != null)
            {
                _autoCompleteBehavior.Attach(autoComplete);
                autoComplete.AsyncPopulator = PopulateAsync;
                // Choosing an item runs the search command, and every value that command emits
                // clears the box's text; disposing the set also detaches the behavior.
                _disposables = new CompositeDisposable
                {
                    ViewModel.SelectSearchItemCommand.Subscribe(_ => autoComplete.Text = null),
                    // As for the labels: the box's list picks a player or team as the box's selected item.
                    autoComplete.GetObservable(AutoCompleteBox.SelectedItemProperty).OfType<PracticeSessionSearchItem>()
                        .Subscribe(item => ViewModel.SelectSearchItemCommand.Execute(item).Subscribe()),
                    Disposable.Create(() => _autoCompleteBehavior.Detach())
                };
            }

            if (labelsAutoComplete != null)
            {
                _labelsAutoCompleteBehavior.Attach(labelsAutoComplete);
                labelsAutoComplete.AsyncPopulator = PopulateLabelsAsync;
                // The player/team block may have been skipped because that box was null, so the
                // collection may not exist yet.
                _disposables ??= new CompositeDisposable();
                _disposables.Add(ViewModel.SelectLabelCommand.Subscribe(_ => labelsAutoComplete.Text = null));
                // The box's list (its default template holds no menu of its own) picks a label as the box's
                // selected item, which is the view model's label choice.
                _disposables.Add(labelsAutoComplete.GetObservable(AutoCompleteBox.SelectedItemProperty).OfType<string>()
                    .Subscribe(label => ViewModel.SelectLabelCommand.Execute(label).Subscribe()));
                // Registered as a disposable so the next view model change reverses the Attach
                // above.
                _disposables.Add(Disposable.Create(() => _labelsAutoCompleteBehavior.Detach()));
            }
        }

        /// <summary>
        /// Debounces searches: typing "Ma" and then "Mar" within 700 ms cancels the first delay, so
        /// only the "Mar" call reaches SearchTeamsAndPlayers. The result is null when there is no
        /// view model.
        /// </summary>
        private async Task<IEnumerable<object>?> PopulateAsync(string searchText, CancellationToken cancellationToken)
        {
            _delaySource?.Cancel();
            _delaySource = new CancellationTokenSource();

            await Task.Delay(TimeSpan.FromMilliseconds(700), _delaySource.Token);

            _loadDataSource?.Cancel();
            _loadDataSource = new CancellationTokenSource();

            return ViewModel?.SearchTeamsAndPlayers(searchText);
        }

        /// <summary>
        /// Same debounce as PopulateAsync, sharing its token source, but it queries labels.
        /// </summary>
        private async Task<IEnumerable<object>?> PopulateLabelsAsync(string searchText, CancellationToken cancellationToken)
        {
            _delaySource?.Cancel();
            _delaySource = new CancellationTokenSource();

            await Task.Delay(TimeSpan.FromMilliseconds(700), _delaySource.Token);

            _loadDataSource?.Cancel();
            _loadDataSource = new CancellationTokenSource();

            return ViewModel?.SearchLabels(searchText);
        }

        public static IValueConverter SearchResultConverter { get; } = new FuncValueConverter<object, string>(ConvertResult);

        /// <summary>
        /// Search items get their header text and teams their own ToString; any other object shows
        /// the unknown-error text.
        /// </summary>
        private static string ConvertResult(object result)
        {
            return result switch
            {
                PracticeSessionSearchItem searchResult => GetHeader(searchResult),
                Team team => team.ToString(),
                _ => Master.PlayerSearchUnknownError,
            };
        }

        private static string GetHeader(PracticeSessionSearchItem searchResult)
        {
            // A no-result placeholder shows the no-results text before the group check is made.
            if (searchResult.NoResult)
            {
                return Master.NoResultsFound;
            }

            // A group item is shown by its player, any other item by its own ToString.
            return searchResult.IsGroup 
                ? searchResult.Player.ToString()! 
                : searchResult.ToString()!;
        }

        public static IValueConverter SearchResultBorderBrushConverter { get; } = new FuncValueConverter<object, IBrush>(ConvertResultToBrush);

        /// <summary>
        /// Red marks only a dummy result whose error is not None; real results, errorless dummies
        /// and objects of other types are all gray.
        /// </summary>
        private static IBrush ConvertResultToBrush(object result)
        {
            if (result is not TeamOrPlayerSearchResult teamOrPlayerSearchResult)
            {
                return Brushes.Gray;
            }

            return teamOrPlayerSearchResult.IsDummyResult && teamOrPlayerSearchResult.Error != TeamPlayerSearchError.None
                ? Brushes.Red
                : Brushes.Gray;
        }

        /// <summary>
        /// Only group items supply child teams; for any other item the converter returns null.
        /// </summary>
        public static IValueConverter ItemsConverter { get; } = new FuncValueConverter<PracticeSessionSearchItem, IEnumerable?>(x => x.IsGroup ? (x as GroupedSearchItem)!.Teams : null);

        /// <summary>
        /// A null view model yields false, because null never equals TrainingWorkout.
        /// </summary>
        public static readonly IValueConverter TrainingWorkoutConverter = new FuncValueConverter<SelectablePracticeSessionViewModel, bool>(vm => vm?.Model.PracticeType == PracticeSessionType.TrainingWorkout);

        public static readonly IValueConverter GameFullNameConverter = new FuncValueConverter<SelectablePracticeSessionViewModel, string?>(vm => vm?.GetFullSessionName());

        /// <summary>
        /// A null model gives a null practice type, so equality is false and inequality is true.
        /// </summary>
        public static readonly IValueConverter PracticeTypeEqualityConverter =
            new FuncValueParameterConverter<PracticeSession, PracticeSessionType, bool>((model, param) => param == model?.PracticeType);

        public static readonly IValueConverter PracticeTypeUnequalityConverter =
            new FuncValueParameterConverter<PracticeSession, PracticeSessionType, bool>((model, param) => param != model?.PracticeType);

        /// <summary>
        /// Values that are not strings count as empty and give false.
        /// </summary>
        public static IValueConverter StringIsNotNullOrEmpty { get; } = new FuncValueConverter<object, bool>(value => !string.IsNullOrEmpty(value as string));

        /// <summary>
        /// Single-column layout always gives 370. Otherwise, for example, a panel height of 300
        /// gives (300-40)/2 = 130, and a height of 260 gives 110, which is raised to the 122
        /// minimum.
        /// </summary>
        public static IMultiValueConverter ItemHeightConverter { get; } = new FuncValuesConverter<Rect, Control, double>((viewBounds, panel) =>
        {
            const int verticalSpacing = 40;
            Rect bounds = panel.Bounds;
            return PracticeViewLayout.IsSingleColumnLayout(viewBounds)
                ? SingleColumnLayoutItemHeight
                : Math.Max((bounds.Height - verticalSpacing) / 2, MultiColumnLayoutItemMinHeight);
        });

        public static IValueConverter AdaptiveSubViewWidthConverter { get; } =
            new FuncValueConverter<Rect, double>(PracticeViewLayout.GetAdaptiveSubViewWidth);

        public static IValueConverter WrapPanelMinWidthConverter { get; } =
            new FuncValueConverter<Rect, double>(PracticeViewLayout.GetWrapPanelMinWidth);

        public static IMultiValueConverter CommonTeamColumnWidthConverter { get; } =
            new FuncValuesConverter<object, Rect, GridLength>((viewModel, bounds) => ResolveCommonTeamColumnWidth(viewModel, bounds));

        /// <summary>
        /// The first bound value is ignored, so only the view bounds decide this width.
        /// </summary>
        public static IMultiValueConverter TrainingWorkoutTeamColumnWidthConverter { get; } =
            new FuncValuesConverter<object, Rect, GridLength>((_, bounds) => PracticeViewLayout.GetAdaptiveColumnWidth(bounds, 2, 248));

        public static IMultiValueConverter PlayerColumnWidthConverter { get; } =
            new FuncValuesConverter<object, Rect, GridLength>((_, bounds) => PracticeViewLayout.GetAdaptiveColumnWidth(bounds, 1,
                150));

        public static IMultiValueConverter SimGameTeamColumnWidthConverter { get; } =
            new FuncValuesConverter<object, Rect, GridLength>((_, bounds) => PracticeViewLayout.GetAdaptiveColumnWidth(bounds, 1, 200));

        /// <summary>
        /// Single-column layout uses an adaptive width. Wider layouts use fixed widths by view
        /// model type: 379 for bullpen, 307 for batting practice and for any other type.
        /// </summary>
        internal static GridLength ResolveCommonTeamColumnWidth(object viewModel, Rect bounds)
        {
            if (PracticeViewLayout.IsSingleColumnLayout(bounds))
            {
                return PracticeViewLayout.GetAdaptiveColumnWidth(bounds, 2, 0);
            }

            return viewModel switch
            {
                BattingPracticeGridViewModel => new GridLength(307),
                BullpenGridViewModel => new GridLength(379),
                _ => new GridLength(307),
            };
        }
    }
}
