/*
 * Turns one clip's tooltip data into bindable values for the timeline tooltip, computing each
 * value on every read from the model passed in. Colors fall back to defaults when missing, and
 * most collection properties return empty sequences in place of null. HasInfo combines the text,
 * game and tag checks to decide whether there is anything beyond the title to show.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Editor.ViewModel.Timeline;

public class ToolTipIncidentViewModel : ToolTipBaseViewModel
{
    private readonly CustomerClipTooltipData _model;

    public ToolTipIncidentViewModel(CustomerClipTooltipData model)
    {
        _model = model;
    }

    public string Title => $@"Clip {_model.IncidentTitle}";

    public string SubTitle => _model.SubTitle;

    public string Comments => _model.Comments;

    /// <summary>
    /// A missing or unparsable color string falls back to UndefinedEventColor. EventContrasted then
    /// picks whichever of the light or dark title foregrounds contrasts best with it.
    /// </summary>
    public SKColor EventColor => SKColor.TryParse(_model.IncidentColor, out var c) ? c : TimelineStyles.UndefinedEventColor;

    public SKColor EventContrasted => EventColor.ChooseBestContrastColor(TimelineStyles.IncidentTitleLightForeground.FillColor, TimelineStyles.IncidentTitleDarkForeground.FillColor);
    
    public string? SegmentName => _model.Segment?.Name;
    
    public SKColor SegmentColor => _model.Segment?.Color ?? SKColor.Empty;

    /// <summary>
    /// New tag data objects carrying the event colors are built on each read. HasInfo reads this
    /// property as well, so each HasInfo check builds them again.
    /// </summary>
    public IEnumerable<PlayerAndTeamTooltipTagData> ResultingPlayers =>
        _model.ResultingPlayers?.Select(p => new PlayerAndTeamTooltipTagData(p.Player, p.Team, p.Result, EventColor, EventContrasted))
        ?? [];

    public IEnumerable<PlayerAndTeamTooltipTagData> PlayerWithTeamTags => _model.PlayerAndTeamTags ?? [];

    public IEnumerable<string> Players => _model.Players ?? [];

    public IEnumerable<string> Teams => _model.Teams ?? [];

    public string GameData => GameDataFormatter.GameDescription(_model.GameData, CultureInfo.CurrentCulture);

    public string GameDataName => GameDataFormatter.GetNameOrDefault(_model.GameData);

    public string GameDataDate => GameDataFormatter.GetDateOrDefault(_model.GameData, CultureInfo.CurrentCulture);

    public bool HasGameData => _model.GameData != null;

    public string GameDataPeriod => GameDataFormatter.GamePeriod(_model.GameData, _model.PeriodsCount);

    public string GameDataClock => GameDataFormatter.GameClock(_model.GameData);
    
    public IEnumerable<TooltipTagData> UserTags => _model.UserTags;

    public IEnumerable<TooltipTagData> UserInstanceTags => _model.UserInstanceTags;

    public IEnumerable<TooltipTagData> PlayTypeTags => _model.PlayTypeTags;

    /// <summary>
    /// PlayTypeTags are left out of this check, so play-type tags alone do not make HasTags true.
    /// </summary>
    public bool HasTags => UserTags?.Any() == true || UserInstanceTags?.Any() == true;

    public string TextOverlay => _model.SimpleTextOverlay;

    public bool ShowGameData => _model.ShowGameData;

    /// <summary>
    /// Game data counts only when it is both present and set to be shown. The checks run in order
    /// and stop at the first true one.
    /// </summary>
    public bool HasInfo => !string.IsNullOrEmpty(SubTitle) || !string.IsNullOrEmpty(SegmentName) ||
                           !string.IsNullOrEmpty(Comments) || (ShowGameData && HasGameData) || ResultingPlayers.Any() ||
                           PlayerWithTeamTags.Any() || Teams.Any() || Players.Any() || HasTags ||
                           !string.IsNullOrEmpty(TextOverlay);
}
