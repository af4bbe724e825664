/*
 * Shows the games grid for choosing an upload, and appends one read-only column per camera angle
 * for the sport in the user's preferences; each cell shows an icon and tooltip for that angle's
 * upload state. The constructor loads the markup, records how many columns it declared, builds
 * converters that route through GetUploadProgressState, appends the angle columns, loads the
 * bitmaps and then subscribes to data context changes. Each change of the view model's Parameter
 * or selected team reruns UpdateDataGridColumns. That method finds the appended columns by
 * position, in the order DataGridColumnAngles yields them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Splat;
using Pelberia.Controls.Converters;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadChooseGameView : ReactiveUserControl<UploadChooseGameViewModel>
    {
        public const Double CompleteIconSize = 15;
        public const Double LinkedIconSize = 20;

        /// <summary>
        /// Both services are resolved from the Splat locator as fields are initialized, before the
        /// constructor body runs.
        /// </summary>
        private readonly IUserService _userService = Locator.Current.GetService<IUserService>();
        private readonly IUserPreferencesService _userPrefService = Locator.Current.GetService<IUserPreferencesService>();

        private readonly DataGrid _dgGames;
        private readonly IValueConverter _uploadAngleProgressConverter;
        private readonly IValueConverter _uploadAngleTooltipConverter;
        private readonly Int32 _originalDataGridColumnsCount;

        public UploadChooseGameView()
        {
            InitializeComponent();

            _dgGames = this.Find<DataGrid>("dgGames");
            // Captured before any angle column is appended, so later index arithmetic can tell
            // markup columns from angle columns; with 7 markup columns, six angle columns would
            // sit at indices 7 to 12.
            _originalDataGridColumnsCount = _dgGames.Columns.Count;

            // The value is the row's GameModel and the parameter is the angle id from
            // BuildProgressIcon's bindings; both converters compute the whole state and keep one
            // field, so each cell evaluates it twice.
            _uploadAngleProgressConverter = new FuncValueParameterConverter<GameModel, Int32, IImage>((g, a) => GetUploadProgressState(g, a).Icon);
            _uploadAngleTooltipConverter = new FuncValueParameterConverter<GameModel, Int32, String>((g, a) => GetUploadProgressState(g, a).ToolTip);

            // Must follow the column count capture above, or the appended columns would be counted
            // as markup columns.
            AddDataGridAngleColumns();

            var completedStream = AssetLoader.Open(new Uri("resm:Pelberia.VideoExpress.App.Resources.Images.GreenTick.png?assembly=Pelberia"));
            var incompleteStream = AssetLoader.Open(new Uri("resm:Pelberia.VideoExpress.App.Resources.Images.GreenTick2.png?assembly=Pelberia"));
            var linkedStream = AssetLoader.Open(new Uri("resm:Pelberia.VideoExpress.App.Resources.Images.synergylogo.png?assembly=Pelberia"));
            var awreStream = AssetLoader.Open(new Uri("resm:Pelberia.VideoExpress.App.Resources.Images.awrelogo.png?assembly=Pelberia"));

            CompletedIcon = new Bitmap(completedStream);
            IncompleteIcon = new Bitmap(incompleteStream);
            LinkedIcon = new Bitmap(linkedStream);
            AWREIcon = new Bitmap(awreStream);

            // OfType drops null or foreign data contexts, and Switch unsubscribes from the
            // previous view model so only the current one drives updates; WhenAnyValue emits
            // current values on subscription, so columns are set as soon as a view model arrives.
            this.GetObservable(DataContextProperty)
                .OfType<UploadChooseGameViewModel>()
                .Select(viewModel => viewModel.WhenAnyValue(vm => vm.Parameter, vm => vm.Teams.Selected))
                .Switch()
                .Subscribe(_ => UpdateDataGridColumns());
        }

        public IImage CompletedIcon { get; }
        private IImage IncompleteIcon { get; }
        private IImage LinkedIcon { get; }
        private IImage AWREIcon { get; }

        /// <summary>
        /// Order here is both column order and the index mapping used in UpdateDataGridColumns; for
        /// any sport other than the three listed it yields nothing and no angle columns exist.
        /// </summary>
        private IEnumerable<Int32> DataGridColumnAngles
        {
            get
            {
                switch (_userPrefService.Sport)
                {
                    case Sport.Baseball:
                    case Sport.Softball:
                        {
                            yield return 3;
                            yield return 10;
                            yield return 4;
                            yield return 5;
                            yield return 6;
                            yield return 7;
                            break;
                        }

                    case Sport.Hockey:
                        {
                            yield return 20;
                            yield return 22;
                            yield return 23;
                            yield return 24;
                            yield return 25;
                            yield return 26;
                            break;
                        }
                }
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private String GetAngleName(Int32 angleId)
        {
            // Three ids get fixed localized names; any other id is looked up in the user service's
            // angle list, falling back to "Unknown" when absent.
            return angleId switch
            {
                10 => Master.HomePlate,
                24 => Master.BehindGoal + " 1",
                25 => Master.BehindGoal + " 2",
                _ => _userService.Angles.FirstOrDefault(a => a.AngleID == angleId)?.AngleName ?? "Unknown"
            };
        }

        private Control BuildProgressIcon(Int32 angleId)
        {
            // The bindings have no path, so they bind to the cell's data context, the row's
            // GameModel, while the angle id travels as ConverterParameter.
            var result = new Image
            {
                Width = 60,
                Height = CompleteIconSize,
                [!Image.SourceProperty] = new Binding
                {
                    Converter = _uploadAngleProgressConverter,
                    ConverterParameter = angleId
                },
                [!ToolTip.TipProperty] = new Binding
                {
                    Converter = _uploadAngleTooltipConverter,
                    ConverterParameter = angleId
                }
            };

            return result;
        }

        private void AddDataGridAngleColumn(Int32 angleId)
        {
            var columns = _dgGames.Columns;

            // The header is two lines, the completion label then the angle name, and SizeToHeader
            // sizes the column from it; the cell template builds a fresh image per cell with
            // angleId captured by the closure.
            columns.Add(new DataGridTemplateColumn
            {
                Width = DataGridLength.SizeToHeader,
                IsReadOnly = true,
                Header = Master.Column_UploadComplete + Environment.NewLine + GetAngleName(angleId),
                CellTemplate = new FuncDataTemplate<GameModel>((_, __) => BuildProgressIcon(angleId))
            });
        }

        private void AddDataGridAngleColumns()
        {
            foreach (var angleId in DataGridColumnAngles)
                AddDataGridAngleColumn(angleId);
        }

        private void UpdateDataGridColumns()
        {
            // Column 2 stretches only for game uploads in multi-angle mode; otherwise it is fixed
            // at 400.
            _dgGames.Columns[2].Width = (ViewModel.Parameter == UploadType.Game) && ViewModel.CameraAngleService.IsMultiAngle
                ? new DataGridLength(1, DataGridLengthUnitType.Star)
                : new DataGridLength(400);

            // The three columns before the last markup column show only in multi-angle mode; with
            // 7 markup columns these are indices 3, 4 and 5.
            for (var g = _originalDataGridColumnsCount - 4; g < _originalDataGridColumnsCount - 1; g++)
                _dgGames.Columns[g].IsVisible = ViewModel.CameraAngleService.IsMultiAngle;

            // The last markup column is the single-angle counterpart, shown only for game uploads
            // when not multi-angle.
            _dgGames.Columns[_originalDataGridColumnsCount - 1].IsVisible = (ViewModel.Parameter == UploadType.Game) && !ViewModel.CameraAngleService.IsMultiAngle;

            // With no team selected, 0 is passed to CanViewAngle.
            var teamId = 0;

            if (ViewModel.Teams.Selected != null)
                teamId = (Int32)ViewModel.Teams.Selected.TeamID;

            var i = 0;

            foreach (var allowedAngleId in DataGridColumnAngles)
            {
                // i tracks the position in the angle sequence, so for hockey the second angle, 22,
                // maps to the first markup-free index plus one.
                var index = _originalDataGridColumnsCount + i;

                _dgGames.Columns[index].IsVisible = (ViewModel.Parameter == UploadType.Game)
                                                    && ViewModel.CameraAngleService.CanViewAngle(allowedAngleId, teamId);

                i += 1;
            }
        }

        /// <summary>
        /// A null game yields no icon and no tooltip. Some column angles stand for a group of ids
        /// whose states are combined; any id outside a group is checked alone.
        /// </summary>
        private (IImage? Icon, String? ToolTip) GetUploadProgressState(GameModel? game, Int32 angleId)
        {
            if (game == null)
                return (null, null);

            IEnumerable<Int32> allowedAngleIds = null;

            switch (_userPrefService.Sport)
            {
                case Sport.Baseball:
                case Sport.Softball:
                    {
                        if ((angleId == 3) || (angleId == 1) || (angleId == 2))
                            allowedAngleIds = new[] { 3, 1, 2 };
                        else if ((angleId == 10) || (angleId == 8))
                            allowedAngleIds = new[] { 10, 8 };

                        break;
                    }

                case Sport.Hockey:
                    {
                        if ((angleId == 20) || (angleId == 21))
                            allowedAngleIds = new[] { 20, 21 };

                        break;
                    }
            }

            allowedAngleIds ??= new[] { angleId };

            var complete = allowedAngleIds
                .Where(allowedAngleId => ViewModel.CameraAngleService.IsUploadComplete(game.UploadProgressByAngle, allowedAngleId))
                .ToArray();

            // Each id lands in at most one set: AWRE is tested only on ids not complete, and
            // incomplete only on ids neither complete nor AWRE.
            var awre = allowedAngleIds
                .Except(complete)
                .Where(allowedAngleId => ViewModel.CameraAngleService.IsAWREAvailable(game.UploadProgressByAngle, allowedAngleId))
                .ToArray();

            var incomplete = allowedAngleIds
                .Except(complete)
                .Except(awre)
                .Where(allowedAngleId => ViewModel.CameraAngleService.IsUploadIncomplete(game.UploadProgressByAngle, allowedAngleId))
                .ToArray();

            // An AWRE id does not block the completed icon. In group 3, 1, 2 with 3 complete and 1
            // AWRE this returns the completed icon; with 3 complete and 1 incomplete it falls
            // through to the incomplete icon. Only the AWRE state carries a tooltip.
            if (complete.Any() && incomplete.IsEmpty())
                return (CompletedIcon, null);

            return awre.Any()
                ? (AWREIcon, Master.VideoIsAWRE)
                : incomplete.Any()
                    ? (IncompleteIcon, null)
                    : (null, null);
        }
    }
}
