/*
 * A player tag menu entry, built with no definition or parent, whose display text puts the team
 * tag's text first when a team tag is given.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels;

public class AddPlayerClipTagContextMenuItemViewModel : AddClipTagContextMenuItemViewModel
{
	public EventTag TeamTag { get; }

	public AddPlayerClipTagContextMenuItemViewModel(
		TagHierarchy tagHierarchy,
		EventTag sourceTag,
		EventTag teamTag) : base(null, tagHierarchy, sourceTag, null)
	{
		TeamTag = teamTag;
		// Team text "A" and player text "B" display as "A > B"; with no team tag, just "B".
		DisplayText = teamTag == null ? sourceTag.Text : TeamTag.Text + " > " + SourceTag.Text;
	}
}
