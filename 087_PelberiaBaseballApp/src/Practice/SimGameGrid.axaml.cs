/*
 * Code-behind for an Avalonia user control that loads its XAML markup when constructed and exposes
 * two static value converters, which bindings can use to turn a doubleheader value or a game into
 * display text.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using System;

namespace Pelberia.Baseball.App.Practice
{
    public partial class SimGameGrid : UserControl
    {
        /// <summary>
        /// The markup is loaded only when loadXaml is true, and the constructor always passes true.
        /// </summary>
        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml) AvaloniaXamlLoader.Load(this);
        }

        public SimGameGrid()
        {
            InitializeComponent(loadXaml: true);
        }
        /// <summary>
        /// Game1 and Game2 map to resource strings, and every other value shows an em dash.
        /// </summary>
        public static IValueConverter DoubleHeaderToStringConverter { get;}= new FuncValueConverter<DoubleHeader, string>(a => a switch
        {
            DoubleHeader.Game1 => Master.DH1,
            DoubleHeader.Game2 => Master.DH2,
            _ => Converters.EmDash
        });

        // Converter for showing game score (AwayTeam Away Score - Home Team Home Score)
        public static IValueConverter GameScore { get; } = new FuncValueConverter<Model.Games.Game, string>(value =>
        {
            // If the away team has 3 runs and the home team has 5, this shows "3 - 5".
            return $"{value.AwayTeam.RunsCount} - {value.HomeTeam.RunsCount}";
        });


    }
}
