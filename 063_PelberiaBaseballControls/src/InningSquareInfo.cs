/*
 * Shows one at-bat as a small three-row grid with the inning number, the batter's order number,
 * the pitch count and the batter's name. Setting AtBat is the only way the texts change. Its
 * change handler rebuilds all four texts from the derived Inning, Batter and Pitches values and
 * the virtual text getters, then OrderTextBoxes places the cells again for the inning half. The
 * other styled properties only push brushes or font weight onto the child controls the constructor
 * built. Those children are created once and kept for the control's lifetime.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Controls
{
    public class InningSquareInfo : Grid
    {
        /// <summary>
        /// Starts as null. In that state the derived numbers read 0 and the layout falls back to
        /// the top-half arrangement.
        /// </summary>
        public static readonly StyledProperty<IReadOnlyAtBat?> AtBatProperty =
            AvaloniaProperty.Register<InningSquareInfo, IReadOnlyAtBat?>(nameof(AtBat), default(IReadOnlyAtBat), defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        /// <summary>
        /// Fills the three bordered cells; the player name has no border, so this brush never
        /// reaches it.
        /// </summary>
        public static readonly StyledProperty<IBrush?> TextBackgroundProperty =
            AvaloniaProperty.Register<InningSquareInfo, IBrush?>(nameof(TextBackground), Brushes.Gray, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        /// <summary>
        /// Applied to the inning, batter and pitch texts only when it changes, not at construction.
        /// </summary>
        public static readonly StyledProperty<IBrush?> AtBatLabelForegroundProperty =
            AvaloniaProperty.Register<InningSquareInfo, IBrush?>(nameof(AtBatLabelForeground), Brushes.Gray, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<IBrush?> PlayerLabelForegroundProperty =
            AvaloniaProperty.Register<InningSquareInfo, IBrush?>(nameof(PlayerLabelForeground), Brushes.Gray, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<FontWeight> TextFontWeightProperty =
           AvaloniaProperty.Register<InningSquareInfo, FontWeight>(nameof(TextFontWeight), FontWeight.Normal, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        /// <summary>
        /// The three number texts each sit inside a border, which carries the background. The
        /// player text is added straight to the grid.
        /// </summary>
        private readonly Border _inningBorder;
        private readonly Border _batterBorder;
        private readonly Border _pitchesBorder;
        private readonly TextBlock _inningText;
        private readonly TextBlock _batterText;
        private readonly TextBlock _pitchesText;
        private readonly TextBlock _playerText;
        public IReadOnlyAtBat? AtBat
        {
            get => GetValue(AtBatProperty);
            set => SetValue(AtBatProperty, value);
        }

        /// <summary>
        /// Each of these yields 0 when AtBat is null. They are plain computed properties, so they
        /// raise no change notification of their own.
        /// </summary>
        public int Inning => AtBat?.InningHalf.Inning.DisplayIndex ?? 0;

        public int Batter => AtBat?.DisplayIndex ?? 0;

        public int Pitches => AtBat?.PitchesCount ?? 0;


        public IBrush? TextBackground
        {
            get => GetValue(TextBackgroundProperty);
            set => SetValue(TextBackgroundProperty, value);
        }

        public IBrush? AtBatLabelForeground
        {
            get => GetValue(AtBatLabelForegroundProperty);
            set => SetValue(AtBatLabelForegroundProperty, value);
        }

        public IBrush? PlayerLabelForeground
        {
            get => GetValue(PlayerLabelForegroundProperty);
            set => SetValue(PlayerLabelForegroundProperty, value);
        }

        public FontWeight TextFontWeight
        {
            get=>GetValue(TextFontWeightProperty);
            set=>SetValue(TextFontWeightProperty, value);
        }

        /// <summary>
        /// Falls back to Top when there is no at-bat, which fixes the default cell order.
        /// </summary>
        public InningHalfKind InningKind => AtBat?.InningHalf.Kind ?? InningHalfKind.Top;

        public InningSquareInfo()
        {
            // Three equal-height rows and two equal-width columns. The last row is reserved for
            // the player name.
            RowDefinitions.Add(new RowDefinition(1d, GridUnitType.Star));
            RowDefinitions.Add(new RowDefinition(1d, GridUnitType.Star));
            RowDefinitions.Add(new RowDefinition(1d, GridUnitType.Star));

            ColumnDefinitions.Add(new ColumnDefinition(1d, GridUnitType.Star));
            ColumnDefinitions.Add(new ColumnDefinition(1d, GridUnitType.Star));

            _inningText = new()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = TextBackground,
            };

            _inningBorder = new()
            {
                Child = _inningText,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new(2),
                Background = TextBackground

            };

            Children.Add(_inningBorder);

            _batterText = new()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = TextBackground
            };

            _batterBorder = new()
            {
                Child = _batterText,
                BorderThickness = new(2),
                Background = TextBackground
            };

            Children.Add(_batterBorder);

            _pitchesText = new()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = TextBackground
            };

            _pitchesBorder = new()
            {
                Child = _pitchesText,
                BorderThickness = new(2),
                Background = TextBackground
            };

            Children.Add(_pitchesBorder);

            // Smaller and bottom-aligned, with a top margin, so the name sits under the numbered
            // cells.
            _playerText = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0d, 3d, 0d, 0d),
                FontSize = 9d,
                Background = Brushes.Transparent,
                Foreground = TextBackground
            };

            Children.Add(_playerText);

            // Places the cells before any AtBat exists. With AtBat null, InningKind is Top and the
            // top-half order is used.
            OrderTextBoxes();
        }


        static InningSquareInfo()
        {
            // Wires each property's change to the matching instance method, so every control of
            // this class reacts without per-instance subscriptions.
            AtBatProperty.Changed.AddClassHandlerForPropertyValue<InningSquareInfo>(s => s.OnAtBatPropertyChanged);
            TextBackgroundProperty.Changed.AddClassHandlerForPropertyValue<InningSquareInfo>(s => s.OnTextBackgroundPropertyChanged);
            AtBatLabelForegroundProperty.Changed.AddClassHandlerForPropertyValue<InningSquareInfo>(s => s.OnAtBatLabelForegroundPropertyChanged);
            PlayerLabelForegroundProperty.Changed.AddClassHandlerForPropertyValue<InningSquareInfo>(s => s.OnPlayerLabelForegroundPropertyChanged);
            TextFontWeightProperty.Changed.AddClassHandlerForPropertyValue<InningSquareInfo>(s => s.OnTextFontWeightPropertyChanged);
        }

        private void OnAtBatPropertyChanged()
        {
            // The texts are set first. Then the layout is redone, because a new at-bat may belong
            // to the other inning half.
            _pitchesText.Text = Pitches.ToString();
            _batterText.Text = GetBatOrderText();
            _inningText.Text = GetInningText();
            _playerText.Text = GetPlayerText();
            OrderTextBoxes();
        }

        /// <summary>
        /// Assigns the same brush to all three borders; the player text is left alone.
        /// </summary>
        private void OnTextBackgroundPropertyChanged()
        {
            _inningBorder.Background = TextBackground;
            _batterBorder.Background = TextBackground;
            _pitchesBorder.Background = TextBackground;
        }

        private void OnAtBatLabelForegroundPropertyChanged()
        {
            _inningText.Foreground = AtBatLabelForeground;
            _pitchesText.Foreground = AtBatLabelForeground;
            _batterText.Foreground = AtBatLabelForeground;
        }

        private void OnPlayerLabelForegroundPropertyChanged()
        {
            _playerText.Foreground = PlayerLabelForeground;
        }

        private void OnTextFontWeightPropertyChanged()
        {
            _pitchesText.FontWeight = TextFontWeight;
            _batterText.FontWeight = TextFontWeight;
            _inningText.FontWeight = TextFontWeight;
            _playerText.FontWeight = TextFontWeight;
        }

        /// <summary>
        /// Sets grid row and column attached values for each cell. For Top, the inning spans row 0,
        /// with batter (column 0) and pitches (column 1) in row 1. For Bottom, those two rows swap.
        /// Any other kind leaves the borders where they were.
        /// </summary>
        private void OrderTextBoxes()
        {
            switch (InningKind)
            {
                case InningHalfKind.Top:
                    _inningBorder.SetValue(RowProperty, 0);
                    _inningBorder.SetValue(ColumnProperty, 0);
                    _inningBorder.SetValue(ColumnSpanProperty, 2);
                    _batterBorder.SetValue(RowProperty, 1);
                    _batterBorder.SetValue(ColumnProperty, 0);
                    _pitchesBorder.SetValue(RowProperty, 1);
                    _pitchesBorder.SetValue(ColumnProperty, 1);
                    break;
                // Batter and pitch count move up to row 0 and the inning moves to row 1, mirroring
                // the top-half order.
                case InningHalfKind.Bottom:
                    _batterBorder.SetValue(RowProperty, 0);
                    _batterBorder.SetValue(ColumnProperty, 0);
                    _pitchesBorder.SetValue(RowProperty, 0);
                    _pitchesBorder.SetValue(ColumnProperty, 1);
                    _inningBorder.SetValue(RowProperty, 1);
                    _inningBorder.SetValue(ColumnProperty, 0);
                    _inningBorder.SetValue(ColumnSpanProperty, 2);
                    break;
            }

            // The player name always takes the third row across both columns, whatever the half.
            _playerText.SetValue(RowProperty, 2);
            _playerText.SetValue(ColumnProperty, 0);
            _playerText.SetValue(ColumnSpanProperty, 2);
            // Requests a new arrange pass so the changed attached positions are applied.
            InvalidateArrange();
        }

        /// <summary>
        /// Overridable so a subclass can format the inning text differently. The default gives "0"
        /// when there is no at-bat.
        /// </summary>
        protected virtual string? GetInningText()
        {
            return Inning.ToString();
        }

        /// <summary>
        /// Returns null when there is no at-bat, which leaves the name text empty.
        /// </summary>
        protected virtual string? GetPlayerText()
        {
            return AtBat?.BatterName;
        }

        protected virtual string? GetBatOrderText()
        {
            return Batter.ToString();
        }
    }
}
