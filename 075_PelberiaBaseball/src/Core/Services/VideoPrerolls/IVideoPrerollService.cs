/*
 * Video preroll contract for a multi-angle player. Init takes the player, an optional preroll
 * collection and a player index. Other members build the preroll list, set the default by data
 * source and practice type, and apply a selection for the last selected event.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Video;
using Pelberia.Common;
using Pelberia.Common.Collections;

namespace Pelberia.Baseball.Core.Services.VideoPrerolls;

public interface IVideoPrerollService
{
	TimeSpan DefaultPreroll { get; }
	bool SkipSetPrerollInit { get; set; }
	ILoadableCollectionEx<NamedModel<TimeSpan>> VideoPrerolls { get; }
	IEnumerable<NamedModel<TimeSpan>> LocalizedPrerolls { get; }
	/// <summary>
	/// videoPrerolls defaults to null and playerIndex to 0.
	/// </summary>
	void Init(
		IMultiAngleVideoPlayer player,
		ILoadableCollectionEx<NamedModel<TimeSpan>> videoPrerolls = null,
		int playerIndex = 0);

	void BuildVideoPrerolls();
	/// <summary>
	/// dataSourceType is nullable, and practiceType defaults to its enum's default value.
	/// </summary>
	void SetDefaultPreroll(DataSourceType? dataSourceType, PracticeSessionType practiceType = default);
	/// <summary>
	/// This overload takes a preroll name and returns the matching preroll; the overload below
	/// takes the preroll itself and returns nothing.
	/// </summary>
	NamedModel<TimeSpan> OnSelectedPrerollChanged(IReadOnlyAtBatVideoEvent lastSelectedEvent, string prerollName);
	void OnSelectedPrerollChanged(IReadOnlyAtBatVideoEvent lastSelectedEvent, NamedModel<TimeSpan> preroll);
	void SetPrerollAutomatically(bool isAutoCreatedEvent, bool? isPreviouslySelectedEventAutomatic);
	void Clear();
}
