/*
 * Edits a shape's exclusive links as one link property, giving the base class LinkType.Exclusive,
 * the ExclusiveLinkIds property name and an editability test. Both ends of a link must carry an
 * IExclusiveLinkableShapeConfiguration. Besides writing the edited shape's own id list, it
 * overrides the hooks that add or remove ids on the shape at the other end, so a link is written
 * to both shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
	public class ExclusiveLinkConfigPropertyViewModel : LinkBaseConfigPropertyViewModel
	{
		public ExclusiveLinkConfigPropertyViewModel(
			IHistoryActionsRecorder historyActionsRecorder,
			IObservable<IEnumerable<IShape>> selectedShapesObservable,
			IObservable<ShapeType> newShapeTypeObservable,
			SourceListExt<IShape> allShapes,
			ITaggingShapeFactory shapeFactory,
			AddOrRemoveCollectionChangedNotifier<IShape> allShapesNotifier,
			ISchedulerProvider schedulerProvider,
			string description = null)
			: base(
				LinkType.Exclusive,
				historyActionsRecorder,
				selectedShapesObservable,
				newShapeTypeObservable,
				allShapes,
				shapeFactory,
				allShapesNotifier,
				GetIsEditable,
				schedulerProvider,
				nameof(IExclusiveLinkableShapeConfiguration.ExclusiveLinkIds),
				description)
		{
		}

		/// <summary>
		/// Requires a non-null, non-empty selection whose every configuration is
		/// exclusive-linkable. An empty selection yields false through Any.
		/// </summary>
		private static bool GetIsEditable(IEnumerable<IShape> shapes, ShapeType newShapeType)
		{
			return shapes != null &&
				shapes.All(shape => shape.Configuration is IExclusiveLinkableShapeConfiguration) &&
				shapes?.Any() == true;
		}


		protected override bool CanShapeBeLinked(IShape shape) => shape.Configuration is IExclusiveLinkableShapeConfiguration;

		protected override bool GetAreShapesLinked(IShape fromShape, IShape toShape)
		{
			return fromShape.ExclusiveLinkableShapeConfiguration()
				?.ExclusiveLinkIds?.Contains(toShape.Id.ToString()) == true;
		}

		/// <summary>
		/// Passes the ids to the exclusive configuration of the shape at the other end, so that
		/// shape is expected to be exclusive-linkable.
		/// </summary>
		protected override void TryAddIdAtOtherEndOfLink(IShape shapeAtOtherEndOfLink, string[] shapeIdsToLink)
		{
			shapeAtOtherEndOfLink.ExclusiveLinkableShapeConfiguration().AddIdToExclusiveLinks(shapeIdsToLink);
		}

		protected override void TryRemoveIdFromOtherEndOfLink(IShape shapeAtOtherEndOfLink, string[] shapeIdsToUnlink)
		{
			shapeAtOtherEndOfLink.ExclusiveLinkableShapeConfiguration().RemoveIdFromExclusiveLinks(shapeIdsToUnlink);
		}

		protected override string[] GetLinkedShapeIds(IShape shape)
		{
			return shape.ExclusiveLinkableShapeConfiguration()?.ExclusiveLinkIds;
		}

		/// <summary>
		/// Uses the same merge as the deactivation variant. Ids of targets listed in
		/// AvailableShapes are replaced by newValue, with null counting as empty, and ids of other
		/// shapes are appended after it. For example, stored [a, x], offered [a] and newValue []
		/// give [x].
		/// </summary>
		protected override void UpdateValue(IShape shape, string[] newValue)
		{
			var config = shape.ExclusiveLinkableShapeConfiguration();
			var otherLinkedIds = config.ExclusiveLinkIds?
				                     .Except(
					                     AvailableShapes.Items.Select(k => k.ToShape.Id.ToString())
				                     )
				                     .ToList()
			                     ?? new List<string>();
			config.ExclusiveLinkIds = (newValue ?? [])
				.Concat(otherLinkedIds)
				.ToArray();
		}

		protected override ILinkShape? TryGetLinkBetweenShapes(
			IEnumerable<IShape>? allShapes,
			string fromShapeId, string
				toShapeId)
		{
			return allShapes.TryGetExclusiveLinkBetweenShapes(fromShapeId, toShapeId);
		}
	}
}
