/*
 * Edits a shape's deactivation links as one link property. The constructor gives the base class
 * LinkType.Deactivation, the DeactivationLinkIds property name and an editability test, and the
 * overrides supply the deactivation-specific reads and writes. Source shapes need an
 * IDeactivationSourceLinkableShapeConfiguration, while targets need an
 * IDeactivationTargetShapeConfiguration, so the two ends are checked against different interfaces.
 * Each link is stored as the string form of the target's id.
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
	public class DeactivationLinkConfigPropertyViewModel : LinkBaseConfigPropertyViewModel
	{
		public DeactivationLinkConfigPropertyViewModel(
			IHistoryActionsRecorder historyActionsRecorder,
			IObservable<IEnumerable<IShape>> selectedShapesObservable,
			IObservable<ShapeType> newShapeTypeObservable,
			SourceListExt<IShape> allShapes,
			ITaggingShapeFactory shapeFactory,
			AddOrRemoveCollectionChangedNotifier<IShape> allShapesNotifier,
			ISchedulerProvider schedulerProvider,
			string description = null)
			: base(
				LinkType.Deactivation,
				historyActionsRecorder,
				selectedShapesObservable,
				newShapeTypeObservable,
				allShapes,
				shapeFactory,
				allShapesNotifier,
				GetIsEditable,
				schedulerProvider,
				nameof(ILinkableShapeConfiguration.DeactivationLinkIds),
				description)
		{
		}

		/// <summary>
		/// True only for a non-null, non-empty selection whose every configuration is a
		/// deactivation source. An empty list passes All but fails Any, so it gives false.
		/// </summary>
		private static bool GetIsEditable(IEnumerable<IShape> shapes, ShapeType newShapeType)
		{
			return shapes != null &&
				shapes.All(shape => shape.Configuration is IDeactivationSourceLinkableShapeConfiguration) &&
				shapes?.Any() == true;
		}


		protected override bool CanShapeBeLinked(IShape shape) => shape.Configuration is IDeactivationTargetShapeConfiguration;

		/// <summary>
		/// A missing configuration or a null id array makes the null-propagated Contains null, and
		/// the == true comparison turns that into false.
		/// </summary>
		protected override bool GetAreShapesLinked(IShape fromShape, IShape toShape)
		{
			return fromShape.DeactivationLinkableShapeConfiguration()
				?.DeactivationLinkIds?.Contains(toShape.Id.ToString()) == true;
		}

		protected override string[] GetLinkedShapeIds(IShape shape)
		{
			return shape.DeactivationLinkableShapeConfiguration()?.DeactivationLinkIds;
		}

		/// <summary>
		/// Replaces only the ids of shapes offered in AvailableShapes and keeps the rest. For
		/// example, stored [a, x], offered targets [a, b] and newValue [b] keep x and give [b, x].
		/// Except also drops repeated ids among the kept ones.
		/// </summary>
		protected override void UpdateValue(IShape shape, string[] newValue)
		{
			var config = shape.DeactivationLinkableShapeConfiguration();
			var otherLinkedIds = config.DeactivationLinkIds?
				                     .Except(
					                     AvailableShapes.Items.Select(k => k.ToShape.Id.ToString())
				                     )
				                     .ToList()
			                     ?? new List<string>();

			config.DeactivationLinkIds = (newValue ?? [])
				.Concat(otherLinkedIds)
				.ToArray();
		}

		protected override LinkShapeConfigurationViewModel CreateLinkConfiguration(
			ILinkableShape fromShape,
			ILinkableShape toShape)
		{
			var linkShapeViewModel = base.CreateLinkConfiguration(fromShape, toShape);
			// Deactivation links get a dark red border on top of the view model built by the base
			// class.
			linkShapeViewModel.BorderColor = SkiaSharp.SKColors.DarkRed;
			return linkShapeViewModel;
		}

		protected override ILinkShape? TryGetLinkBetweenShapes(
			IEnumerable<IShape>? allShapes,
			string fromShapeId,
			string toShapeId)
		{
			return allShapes?.TryGetDeactivationLinkBetweenShapes(fromShapeId, toShapeId);
		}
	}
}
