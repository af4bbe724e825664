/*
 * Defines an app action layout as a fixed list of actions, each built from an action key alone.
 */
namespace Pelberia.Editor.Model.Configuration
{
    /// <summary>
    /// Internal, so only this assembly can create it. It supplies its contents by overriding the
    /// base layout's Actions property.
    /// </summary>
    internal class EmptyAppActionLayout : AppActionLayout
    {
        /// <summary>
        /// The list is built once per instance by the property initializer and has no setter, so
        /// later changes can only be made through the list itself. The entries fall into groups, in
        /// order: adding content of many kinds, configuration and transform dialogs, delete, rename
        /// and copy, play time and trim actions, templates, offset and break time dialogs,
        /// calculation bar sum and average, display modes, duration visibility, tile sizes, and the
        /// favorite toggle.
        /// </summary>
        protected override List<AppAction> Actions { get; } = new()
        {
            new AppAction(ActionKeys.AddNewClicker),
            new AppAction(ActionKeys.AddStillImageClicker),
            new AppAction(ActionKeys.AddText),
            new AppAction(ActionKeys.AddGridButton),
            new AppAction(ActionKeys.AddNewPlayList),
            new AppAction(ActionKeys.AddWebContent),
            new AppAction(ActionKeys.AddNewVideoStreamButton),
            new AppAction(ActionKeys.AddRssFeedContent),
            new AppAction(ActionKeys.AddSocialMediaFeedContent),
            new AppAction(ActionKeys.AddTextOverlayPlaylist),
            new AppAction(ActionKeys.AddTextOverlayTemplatePlaylist),
            new AppAction(ActionKeys.AddWebBrowserButton),
            new AppAction(ActionKeys.AddOnDemandClicker),
            new AppAction(ActionKeys.AddTelemetryViewer),
            new AppAction(ActionKeys.ConfigureMCP),
            new AppAction(ActionKeys.TransformZoomDialog),
            new AppAction(ActionKeys.Delete),
            new AppAction(ActionKeys.Rename),
            new AppAction(ActionKeys.CopyTo),
            new AppAction(ActionKeys.SetPrimaryPlayTime),
            new AppAction(ActionKeys.MassAutoTrim),
            new AppAction(ActionKeys.TrimAdvancedSettings),
            new AppAction(ActionKeys.TrimClearVideoEdit),
            new AppAction(ActionKeys.TrimSetStartTime),
            new AppAction(ActionKeys.TrimSetEndTime),
            new AppAction(ActionKeys.TrimPreviewVideoEdit),
            new AppAction(ActionKeys.TemplateLiveTable),
            new AppAction(ActionKeys.TemplateScoreboard),
            new AppAction(ActionKeys.TemplateShotChart),
            new AppAction(ActionKeys.TemplateSlider),
            new AppAction(ActionKeys.TemplateTimeline),
            new AppAction(ActionKeys.TemplateVertTable),
            new AppAction(ActionKeys.TemplateDividerBar),
            new AppAction(ActionKeys.TemplateShotClock),
            new AppAction(ActionKeys.TemplateBarChart),
            new AppAction(ActionKeys.TemplateClock),
            new AppAction(ActionKeys.TemplateSummaryTable),
            new AppAction(ActionKeys.TemplateShotMap),
            new AppAction(ActionKeys.TemplateLevelChart),
            new AppAction(ActionKeys.TemplatePlayerCard),
            new AppAction(ActionKeys.TemplateTextFeed),
            new AppAction(ActionKeys.TemplateGraph),
            new AppAction(ActionKeys.OffsetTextDialog),
            new AppAction(ActionKeys.BreakTimeDialog),
            new AppAction(ActionKeys.CalculationBarSum),
            new AppAction(ActionKeys.CalculationBarAverage),
            new AppAction(ActionKeys.ExpandMode),
            new AppAction(ActionKeys.DetailsMode),
            new AppAction(ActionKeys.DetailsModeAlt),
            new AppAction(ActionKeys.ScopePageMode),
            new AppAction(ActionKeys.ListMode),
            new AppAction(ActionKeys.HideDuration),
            new AppAction(ActionKeys.ShowDuration),
            new AppAction(ActionKeys.TileMode),
            new AppAction(ActionKeys.TileModeSmall),
            new AppAction(ActionKeys.TileModeLarge),
            new AppAction(ActionKeys.ToggleFavorite)
        };
    }
}
