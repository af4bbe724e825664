using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Skia.Primitives
{
	public class ExecuteShapeCommandArgs
	{
		/// <summary>
		/// Shared instances, so their state cannot be changed from outside; IsCancel and Point have
		/// private setters.
		/// </summary>
		public static ExecuteShapeCommandArgs Default { get; } = new ExecuteShapeCommandArgs(ShapeExecutionSource.UserClick, null, null, null);
		public static ExecuteShapeCommandArgs Cancel { get; } = new ExecuteShapeCommandArgs(ShapeExecutionSource.UserClick, null, null, null) { IsCancel = true, };
		public ShapeExecutionSource ExecutionSource { get; }

		/// <summary>
		/// Action data containing the root action if the action was activation link resolved.
		/// </summary>
		public ShapeActionData ActivationLinkRootData { get; }

		/// <summary>
		/// Action data of the using view that started the link resolution.
		/// </summary>
		public ShapeActionData LinkSourceData { get; }

		/// <summary>
		/// The first using view of a link resolution.
		/// </summary>
		public IShape LinkSource { get; }

		public bool IsCancel { get; private set; }
		public SKPoint? Point { get; private set; }

		/// <summary>
		/// Defines an argument for ShapeBase.ExecuteCommand
		/// </summary>
		/// <param name="executionSource"></param>
		/// <param name="activationLinkRootData">The root action of a link resolution</param>
		/// <param name="linkSource">The first using view of a link resolution</param>
		/// <param name="linkSourceData">The action of the using view</param>
		public ExecuteShapeCommandArgs(ShapeExecutionSource executionSource, ShapeActionData? activationLinkRootData, IShape linkSource, ShapeActionData? linkSourceData)
		{
			ExecutionSource = executionSource;
			ActivationLinkRootData = activationLinkRootData;
			LinkSource = linkSource;
			LinkSourceData = linkSourceData;
		}

		/// <summary>
		/// Creates a fresh instance each time because Point varies per click; Default is left
		/// unchanged.
		/// </summary>
		public static ExecuteShapeCommandArgs GetUserClickArgs(SKPoint? point = null) => new ExecuteShapeCommandArgs(ShapeExecutionSource.UserClick, null, null, null)
		{
			Point = point
		};
	}
}
