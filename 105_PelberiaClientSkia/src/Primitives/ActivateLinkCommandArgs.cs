/*
 * Extends the link command arguments with the root action data of a link resolution, fixed at
 * construction.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Skia.Primitives
{
	public class ActivateLinkCommandArgs : ExecuteLinkCommandArgs
	{
		public ShapeActionData LinkRootData { get; }

		public ActivateLinkCommandArgs(IShape fromShape, ShapeActionData fromActionData, ShapeActionData linkRootData) : base(fromShape, fromActionData)
		{
			LinkRootData = linkRootData;
		}
	}
}
