/*
 * Each test passes a value through one static converter of the app via the helper and compares the
 * boxed result with what the bound view expects.
 */
using System.Globalization;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Tests.BaseballViews;

// Rules of the app converters that the game, practice and filter views bind to.
public class ConverterRulesTests
{
    /// <summary>
    /// Fixed target type, no parameter and the invariant culture, so the results do not depend on
    /// the machine's culture.
    /// </summary>
    private static object Convert(Avalonia.Data.Converters.IValueConverter converter, object value) =>
        converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);

    [Fact]
    public void Speed_line_hides_only_for_a_result_modifier_that_hides_the_speed()
    {
        // None and FoulTip give true, while AutomaticBall gives false.
        Assert.Equal(true, Convert(global::Pelberia.Baseball.App.Converters.HasPitchResultModifierToHideSpeedConverter, PitchResultModifier.None));
        Assert.Equal(true, Convert(global::Pelberia.Baseball.App.Converters.HasPitchResultModifierToHideSpeedConverter, PitchResultModifier.FoulTip));
        Assert.Equal(false, Convert(global::Pelberia.Baseball.App.Converters.HasPitchResultModifierToHideSpeedConverter, PitchResultModifier.AutomaticBall));
    }

    [Fact]
    public void Game_labels_show_joined_in_the_cell_and_one_per_line_in_its_tooltip()
    {
        var labels = new[] { "Scrimmage", "Home" };

        // The cell joins the labels with a comma and a space.
        Assert.Equal("Scrimmage, Home", Convert(global::Pelberia.Baseball.App.Converters.LabelsConverter, labels));
        // The tooltip joins them with Environment.NewLine, so the expected text follows the
        // platform's line ending.
        Assert.Equal("Scrimmage" + System.Environment.NewLine + "Home", Convert(global::Pelberia.Baseball.App.Converters.LabelsTooltipConverter, labels));
    }

    [Fact]
    public void Include_in_progress_box_is_checked_only_for_that_display_mode()
    {
        // Only IncludeInProgress gives true; Complete gives false.
        Assert.Equal(true, Convert(global::Pelberia.Baseball.App.Converters.DisplayModeToBoolConverter, DisplayMode.IncludeInProgress));
        Assert.Equal(false, Convert(global::Pelberia.Baseball.App.Converters.DisplayModeToBoolConverter, DisplayMode.Complete));
    }

    [Fact]
    public void Swing_result_without_one_shows_a_hyphen()
    {
        Assert.Equal("-", Convert(global::Pelberia.Baseball.App.Converters.SwingResultToString, PracticeSwingResult.Unknown));
        // A null value gives the same hyphen as Unknown.
        Assert.Equal("-", Convert(global::Pelberia.Baseball.App.Converters.SwingResultToString, null));
    }

    // The Matchups Count report's first column header binds the main player filter's PlayerFilterType (the converter
    // took another player type, so the header was blank).
    [Fact]
    public void Matchups_count_header_names_the_main_players_opponents()
    {
        // Pitcher maps to the at-bat string and Batter maps to the pitches string. The expected
        // values are the resource properties themselves, so the check holds whatever their text.
        Assert.Equal(global::Pelberia.Baseball.Resources.Core.DataPanel.DataPanelAtBat, Convert(global::Pelberia.Baseball.App.Converters.PlayerTypeToOpponentString, global::Pelberia.Baseball.Model.DataFilters.PlayerFilterType.Pitcher));
        Assert.Equal(global::Pelberia.Baseball.Resources.Core.DataPanel.DataPanelPitches, Convert(global::Pelberia.Baseball.App.Converters.PlayerTypeToOpponentString, global::Pelberia.Baseball.Model.DataFilters.PlayerFilterType.Batter));
    }
}
