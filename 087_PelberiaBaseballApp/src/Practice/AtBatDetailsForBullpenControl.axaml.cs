using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.App.Resources;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources;
using Pelberia.Controls.Converters;
using Avalonia.LogicalTree;

namespace Pelberia.Baseball.App.Practice
{
    public partial class AtBatDetailsForBullpenControl : UserControl
    {
        private static readonly Color ZoneHighlightColor = Color.Parse("#FF1c3e6d");

        public static readonly DirectProperty<AtBatDetailsForBullpenControl, ICommand> RefreshCommandProperty =
            AvaloniaProperty.RegisterDirect<AtBatDetailsForBullpenControl, ICommand>(
                nameof(RefreshCommand),
                o => o.RefreshCommand,
                (o, v) => o.RefreshCommand = v);

        private ICommand _refreshCommand;

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.Grid root;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.TextBlock selectedPlayer;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.Panel pitchChartPanel;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.Image pitchChartBatterImage;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone1;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone2;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone3;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone4;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone5;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone6;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone7;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone8;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone9;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone10;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone11;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone12;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone13;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone14;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone15;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone16;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone17;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone18;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone19;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone20;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone21;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone22;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone23;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone24;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone25;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone26;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone28;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone31;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone33;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone27_11;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone27_12;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone27_13;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone29_15;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone30_16;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone29_17;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone30_18;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone29_19;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone30_20;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone32_22;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone32_23;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ContentControl zone32_24;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.ComboBox csvComboBox;
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal global::Avalonia.Controls.Primitives.TabStrip atBatDetailsTabStrip;


        public AtBatDetailsForBullpenControl()
        {
            InitializeComponent();

            pitchChartBatterImage.GetObservable(Visual.BoundsProperty).Subscribe(_ =>
                selectedPlayer.Margin = GetThicknessToLeftAlignPlayer(pitchChartBatterImage));


            csvComboBox.SelectionChanged += OnCsvComboBoxSelectionChanged;
        }

        /// <summary>
        /// Ensures the selected item can be changed repeatedly.
        /// </summary>
        private void OnCsvComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = csvComboBox.SelectedIndex;

            // Set the selected item to null to reset the selection.
            csvComboBox.SelectedItem = null;

            var parentWindow = TopLevel.GetTopLevel(this) as Window;
            AtBatDetailsControl.HandleCsvSelection(root.DataContext, index, parentWindow);
        }

        public ICommand RefreshCommand
        {
            get => _refreshCommand;
            set => SetAndRaise(RefreshCommandProperty, ref _refreshCommand, value);
        }

        /// <summary>
        /// The bullpen strike-zone image for the view point and the batter's hand; with no hand
        /// given, the at-bat's pitches decide it (one batting hand throughout, else Unknown).
        /// </summary>
        public static IMultiValueConverter PitchViewPointToBkImageForBullpen { get; } = new FuncMultiValueConverter<object, Bitmap>(x =>
        {
            var bindingValues = x as object[] ?? x.ToArray();
            if (bindingValues.Any(v => v == AvaloniaProperty.UnsetValue))
                return null;

            var viewPoint = bindingValues.ElementAtOrDefault(0) is PitchViewPoint p ? p : PitchViewPoint.Pitcher;
            var hand = bindingValues.ElementAtOrDefault(1) is Hand h ? h
                : bindingValues.ElementAtOrDefault(2) is AtBat atBat ? SingleHand(atBat.Pitches.Select(v => v.BatHand)) ?? Hand.Unknown
                : Hand.Unknown;

            var side = viewPoint == PitchViewPoint.Pitcher ? "Pitcher" : "Catcher";
            using var stream = AssetLoader.Open(new Uri(string.Format(ApplicationIcons.BullpenStrikeZoneBkViewHand, side, hand)));
            return new Bitmap(stream);
        });

        public static IValueConverter PitchZoneBackground { get; } = new FuncValueConverter<bool, IBrush>(t =>
        t
            ? new ImmutableSolidColorBrush(ZoneHighlightColor)
            : Brushes.Transparent);

        public static IValueConverter BullpenInvertZones { get; } = new FuncValueConverter<PitchViewPoint, double> (v => (v == PitchViewPoint.Pitcher ? 1 : -1));

        public static IMultiValueConverter PitcherWithOptionalPitchHandConverter { get; } = new FuncValuesConverter<string, PitchViewModel, AtBat, string>((e, p, a) =>
        {
            return string.IsNullOrEmpty(e) ? string.Empty : (p?.Model is null && a is not null)
                ? ConstructPitcherWithHand(e, a)
                : ConstructPitcherWithHand(e, p?.Model?.PitchHand);
        });

        public static Thickness GetThicknessToLeftAlignPlayer(Layoutable? childControl)
        {
            if (childControl == null) return default(Thickness);
            var childControlWidth = childControl.Bounds.Width + childControl.Margin.Left + childControl.Margin.Right;
            var imageControl = LogicalExtensions.GetLogicalParent(childControl) as Layoutable;
            var parentControlWidth = imageControl.Bounds.Width + imageControl.Margin.Left + imageControl.Margin.Right;
            return new Thickness((parentControlWidth - childControlWidth) / 2, 0, 0, 0);
        }

        private static string ConstructPitcherWithHand(string player, Hand? hand)
        {
            return hand == null ? 
                player :
                $"{player} ({Converters.PitchHand.Convert(hand, null, null, null)})";
        }

        private static string ConstructPitcherWithHand(string player, AtBat atBat)
        {
            return ConstructPitcherWithHand(player, SingleHand(atBat.Pitches.Select(x => x.PitchHand)));
        }

        private static Hand? SingleHand(IEnumerable<Hand> hands)
        {
            var distinct = hands.Distinct().ToArray();
            return distinct.Length == 1 ? distinct[0] : null;
        }

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        [SuppressMessage("Style", "IDE0002:Simplify Member Access")]
        [SuppressMessage("Performance", "CA1822:Mark members as static")]
        [SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task")]
        [SuppressMessage("Usage", "AVLN3001:Unnamed root")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }

            var nameScope = this.FindNameScope();
            global::System.Diagnostics.Debug.Assert(nameScope != null);

            root = nameScope?.Find<global::Avalonia.Controls.Grid>("root");
            selectedPlayer = nameScope?.Find<global::Avalonia.Controls.TextBlock>("selectedPlayer");
            pitchChartPanel = nameScope?.Find<global::Avalonia.Controls.Panel>("pitchChartPanel");
            pitchChartBatterImage = nameScope?.Find<global::Avalonia.Controls.Image>("pitchChartBatterImage");
            zone1 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone1");
            zone2 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone2");
            zone3 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone3");
            zone4 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone4");
            zone5 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone5");
            zone6 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone6");
            zone7 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone7");
            zone8 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone8");
            zone9 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone9");
            zone10 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone10");
            zone11 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone11");
            zone12 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone12");
            zone13 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone13");
            zone14 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone14");
            zone15 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone15");
            zone16 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone16");
            zone17 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone17");
            zone18 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone18");
            zone19 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone19");
            zone20 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone20");
            zone21 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone21");
            zone22 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone22");
            zone23 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone23");
            zone24 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone24");
            zone25 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone25");
            zone26 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone26");
            zone28 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone28");
            zone31 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone31");
            zone33 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone33");
            zone27_11 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone27_11");
            zone27_12 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone27_12");
            zone27_13 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone27_13");
            zone29_15 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone29_15");
            zone30_16 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone30_16");
            zone29_17 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone29_17");
            zone30_18 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone30_18");
            zone29_19 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone29_19");
            zone30_20 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone30_20");
            zone32_22 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone32_22");
            zone32_23 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone32_23");
            zone32_24 = nameScope?.Find<global::Avalonia.Controls.ContentControl>("zone32_24");
            csvComboBox = nameScope?.Find<global::Avalonia.Controls.ComboBox>("csvComboBox");
            atBatDetailsTabStrip = nameScope?.Find<global::Avalonia.Controls.Primitives.TabStrip>("atBatDetailsTabStrip");
        }
    }
}
