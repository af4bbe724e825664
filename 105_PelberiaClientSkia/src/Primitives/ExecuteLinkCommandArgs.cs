/*
 * Read-only pair of the shape a link command starts from and its action data, both set only by
 * this constructor.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Skia.Primitives
{
	public class ExecuteLinkCommandArgs
	{
		public IShape FromShape { get; }

		/// <summary>
		/// This action's data applied with context
		/// </summary>
		public ShapeActionData FromActionData { get; }

		public ExecuteLinkCommandArgs(IShape fromShape, ShapeActionData fromActionData)
		{
			FromShape = fromShape;
			FromActionData = fromActionData;
		}
	}
}
