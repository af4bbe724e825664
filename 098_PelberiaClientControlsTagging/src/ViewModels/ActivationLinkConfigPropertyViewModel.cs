/*
 * Supplies the activation-link specifics to LinkBaseConfigPropertyViewModel: the link type, the
 * ActivationLinkIds property name, an editability rule, and hooks that check, read and rewrite
 * each source shape's ActivationLinkIds array. Source shapes need an
 * IActivationLinkableShapeConfiguration, while targets need only an
 * IActivationTargetShapeConfiguration. New link shapes get a green border.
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
	public class ActivationLinkConfigPropertyViewModel : LinkBaseConfigPropertyViewModel
	{
		public ActivationLinkConfigPropertyViewModel(
			IHistoryActionsRecorder historyActionsRecorder,
			IObservable<IEnumerable<IShape>> selectedShapesObservable,
			IObservable<ShapeType> newShapeTypeObservable,
			SourceListExt<IShape> allShapes,
			ITaggingShapeFactory shapeFactory,
			AddOrRemoveCollectionChangedNotifier<IShape> allShapesNotifier,
			ISchedulerProvider schedulerProvider,
			string description = null)
			: base(
				LinkType.Activation,
				historyActionsRecorder,
				selectedShapesObservable,
				newShapeTypeObservable,
				allShapes,
				shapeFactory,
				allShapesNotifier,
				GetIsEditable,
				schedulerProvider,
				nameof(ILinkableShapeConfiguration.ActivationLinkIds),
				description)
		{
		}

		/// <summary>
		/// Requires a non-null, non-empty selection in which every configuration is
		/// activation-linkable. The Any check matters because All is true for an empty sequence.
		/// </summary>
		private static bool GetIsEditable(IEnumerable<IShape> shapes, ShapeType newShapeType)
		{
			return shapes != null &&
				shapes.All(shape => shape.Configuration is IActivationLinkableShapeConfiguration) &&
				shapes?.Any() == true;
		}


		/// <summary>
		/// Only shapes whose configuration is an activation target are offered as link targets.
		/// </summary>
		protected override bool CanShapeBeLinked(IShape shape) => shape.Configuration is IActivationTargetShapeConfiguration;

		/// <summary>
		/// A missing configuration or a null id array yields false rather than throwing.
		/// </summary>
		protected override bool GetAreShapesLinked(IShape fromShape, IShape toShape)
		{
			return fromShape.ActivationLinkableShapeConfiguration()
				?.ActivationLinkIds?.Contains(toShape.Id.ToString()) == true;
		}

		protected override string[] GetLinkedShapeIds(IShape shape)
		{
			return shape.ActivationLinkableShapeConfiguration()?.ActivationLinkIds;
		}

		/// <summary>
		/// Puts newValue first, then the previously stored ids that no AvailableShapes entry points
		/// to, so links the editor does not show survive. A null newValue counts as empty. Example:
		/// stored [a, x], available targets {a, b} and newValue [b] give [b, x].
		/// </summary>
		protected override void UpdateValue(IShape shape, string[] newValue)
		{
			var config = shape.ActivationLinkableShapeConfiguration();
			var otherLinkedIds = config.ActivationLinkIds?
				                     .Except(
					                     AvailableShapes.Items.Select(k => k.ToShape.Id.ToString())
				                     )
				                     .ToList()
			                     ?? new List<string>();

			config.ActivationLinkIds = (newValue ?? [])
				.Concat(otherLinkedIds)
				.ToArray();
		}

		protected override LinkShapeConfigurationViewModel CreateLinkConfiguration(
			ILinkableShape fromShape,
			ILinkableShape toShape)
		{
			// The base builds the link configuration, and only its border colour is changed here.
			var linkShapeViewModel = base.CreateLinkConfiguration(fromShape, toShape);
			linkShapeViewModel.BorderColor = SkiaSharp.SKColors.Green;
			return linkShapeViewModel;
		}

		protected override ILinkShape? TryGetLinkBetweenShapes(
			IEnumerable<IShape>? allShapes,
			string fromShapeId,
			string toShapeId)
		{
			return allShapes?.TryGetActivationLinkBetweenShapes(fromShapeId, toShapeId);
		}
	}
}
