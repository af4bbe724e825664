/*
 * Runs a click on an actionable shape in two steps: construction shows the shape's pressed preview
 * and redraws, and finishing ends the preview, redraws, and may run the shape's command with the
 * stored arguments.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Operations
{
	public class ClickOperation : ShapeOperation<IActionableShape>
	{
		protected readonly ICanvasVisualControl _visualRefresher;
		private readonly ExecuteShapeCommandArgs _executeShapeCommandArgs;

		public ClickOperation(IActionableShape selectedShape, ICanvasVisualControl visualRefresher,
			ExecuteShapeCommandArgs executeShapeCommandArgs) : base(selectedShape)
		{
			_visualRefresher = visualRefresher;
			_executeShapeCommandArgs = executeShapeCommandArgs;
			selectedShape?.PreviewAction();
			_visualRefresher.InvalidateVisual();
		}

		protected override void OnFinish(SKPoint? location)
		{
			base.OnFinish(location);
			SelectedShape.PreviewCompleted();
			_visualRefresher.InvalidateVisual();
			// A null location runs the command without a hit test; otherwise the command runs only
			// if the release point still lies on the shape, so releasing elsewhere skips it.
			if (location == null || _visualRefresher.IsHitTestOnShape(SelectedShape, location.Value))
			{
				SelectedShape.ExecuteCommand(_executeShapeCommandArgs);
			}
		}
	}
}
