using System.Collections;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.Game;

/// <summary>
/// The multi-angle player's view, and the converters that the playlist, the event details and the
/// side-by-side view bind to.
/// </summary>
public sealed partial class MultiAngleVideoView : NavigationViewBase<IMultiAngleVideoViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MultiAngleVideoView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The one-based place of an item in its list ("3" for the third); the count is bound only so
    /// the text follows changes of the list.
    /// </summary>
    public static IMultiValueConverter AssetIndexConverter { get; } = new FuncValuesConverter<object, IEnumerable, int, string>(
        (item, list, _) =>
        {
            var index = 0;
            foreach (var listItem in list ?? Array.Empty<object>())
            {
                index++;
                if (Equals(listItem, item))
                {
                    return index.ToString();
                }
            }
            return string.Empty;
        });

    /// <summary>
    /// The asset's caption as the localization service words it, from the pitcher's side when the
    /// main filter is a pitcher's.
    /// </summary>
    public static IMultiValueConverter AssetTitleConverter { get; } = new FuncValuesConverter<VideoAsset, bool, string>(
        (asset, isPitcher) => Locator.Current.GetService<ILocalizationService>()?.Localize(asset, isPitcher) ?? string.Empty);

    /// <summary>
    /// The duration (m:ss) of the asset's clip for the current angle, or of its first clip when it
    /// has none for that angle; empty without an asset or clip.
    /// </summary>
    public static IMultiValueConverter DurationConverter { get; } = new FuncValuesConverter<VideoAsset, string, object, string>(
        (asset, angle, _) =>
        {
            var clip = asset is null ? null : asset[angle] ?? asset.AngleVideos.FirstOrDefault();
            return clip is null ? string.Empty : $"{(int)clip.VideoDuration.TotalMinutes}:{clip.VideoDuration.Seconds:00}";
        });

    /// <summary>
    /// The selected index shown one-based ("1 / 12"); nothing selected shows 0.
    /// </summary>
    public static IValueConverter SelectedVideoIndexConverter { get; } = new FuncValueConverter<int, int>(index => index < 0 ? 0 : index + 1);

    public static IMultiValueConverter TeamsVersusTextConverter { get; } = new FuncValuesConverter<string, string, string>(
        (away, home) => $"{away ?? "-"} {Master.Vs} {home ?? "-"}");

    /// <summary>
    /// The date followed by the double-header text when there is one.
    /// </summary>
    public static IMultiValueConverter DateAndDoubleHeaderTextConverter { get; } = new FuncMultiValueConverter<object, string>(
        values => string.Join(" ", values.OfType<string>().Where(s => !string.IsNullOrEmpty(s))));

    /// <summary>
    /// The names of the players of the training-workout group that holds the asset's video.
    /// </summary>
    public static IValueConverter TrainingWorkoutPlayersConverter { get; } = new FuncValueConverter<VideoAsset, IEnumerable<string>>(
        asset => asset?.Game is PracticeSession session && GetTrainingWorkoutGroup(asset) is { } group
            ? session.GetTrainingWorkoutPlayers(group.Id.Id).Select(p => p.FullName)
            : Enumerable.Empty<string>());

    /// <summary>
    /// The labels of the training-workout group that holds the asset's video.
    /// </summary>
    public static IValueConverter TrainingWorkoutLabelsConverter { get; } = new FuncValueConverter<VideoAsset, IEnumerable<string>>(
        asset => asset?.Game is PracticeSession session && GetTrainingWorkoutGroup(asset) is { } group
            ? session.GetTrainingWorkoutLabels(group.Id.Id).Select(l => l.Name).OrderBy(n => n)
            : Enumerable.Empty<string>());

    /// <summary>
    /// The one-based number of the batting-practice group of the asset's pitch; empty when it has
    /// none.
    /// </summary>
    public static IValueConverter AssetToGroupConverter { get; } = new FuncValueConverter<VideoAsset, string>(asset =>
    {
        var groupId = asset?.Parent?.AtBat?.PracticeSessionGroupId;
        var groups = asset?.Game is PracticeSession session
            ? session.Groups
            : (asset?.Game as IMultiSessionSession)?.SessionGroups;
        var group = groups?.FirstOrDefault(g => g.Id.Id == groupId);
        return group is null ? string.Empty : (group.Index + 1).ToString();
    });

    private static PracticeSessionGroup GetTrainingWorkoutGroup(VideoAsset asset) =>
        ((PracticeSession)asset.Game).Groups.FirstOrDefault(g =>
            g.AssetIds?.Any(id => asset.AngleVideos.Any(clip => clip.StartAssetId == id)) == true);
}
