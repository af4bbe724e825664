/*
 * Builds an EventTag owned by ownerRef from TagData, with the IsSubTag value of the tag data
 * becoming IsUserTag.
 */
using Pelberia.Client.Skia.ViewModels;
using LanvaLix;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Model.Extensions
{
	public static class TaggingExtensions
	{
		public static EventTag GetEventTag(this TagData tagData, OwnerRef ownerRef)
		{
			return new()
			{
				Text = tagData.Tag,
				IsUserTag = tagData.IsSubTag,
				NodeId = tagData.NodeId,
				TagHierarchyId = tagData.HierarchyId,
				Owner = ownerRef
			};
		}
	}
}
