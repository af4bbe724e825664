/*
 * Groups the activation, deactivation and exclusive link editors for linkable shape configurations
 * under one property group. Each editor is built from the same selection and new-shape-type
 * streams, shape list, change notifier, history recorder, shape factory and scheduler, so all
 * three follow the same selection and record into the same history.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
	public class LinkableShapePropertyGroupViewModel : PropertyGroupViewModel<ILinkableShapeConfiguration>
	{
		public LinkableShapePropertyGroupViewModel(
			IObservable<IEnumerable<IShape>> selectedShapesObservable,
			IObservable<ShapeType> newShapeTypeObservable,
			SourceListExt<IShape> allShapes,
			AddOrRemoveCollectionChangedNotifier<IShape> shapesNotifier,
			IHistoryActionsRecorder historyActionsRecorder,
			ITaggingShapeFactory shapeFactory,
			ISchedulerProvider schedulerProvider)
			: base(
				selectedShapesObservable,
				newShapeTypeObservable,
				historyActionsRecorder,
				schedulerProvider)
		{

			// Each editor's description is the name of the property that holds it.
			ActivationLink = new ActivationLinkConfigPropertyViewModel(
				historyActionsRecorder,
				selectedShapesObservable,
				newShapeTypeObservable,
				allShapes,
				shapeFactory,
				shapesNotifier,
				schedulerProvider,
				nameof(ActivationLink));
			DeactivationLink = new DeactivationLinkConfigPropertyViewModel(
				historyActionsRecorder,
				selectedShapesObservable,
				newShapeTypeObservable,
				allShapes,
				shapeFactory,
				shapesNotifier,
				schedulerProvider,
				nameof(DeactivationLink));
			ExclusiveLink = new ExclusiveLinkConfigPropertyViewModel(
				historyActionsRecorder,
				selectedShapesObservable,
				newShapeTypeObservable,
				allShapes,
				shapeFactory,
				shapesNotifier,
				schedulerProvider,
				nameof(ExclusiveLink));
			// Registers each editor with the base group through InitProperty, in an order that
			// differs from the construction order above.
			InitProperty(ExclusiveLink);
			InitProperty(ActivationLink);
			InitProperty(DeactivationLink);
		}

		public ActivationLinkConfigPropertyViewModel ActivationLink { get; }
		public DeactivationLinkConfigPropertyViewModel DeactivationLink { get; }
		public ExclusiveLinkConfigPropertyViewModel ExclusiveLink { get; }
	}
}
