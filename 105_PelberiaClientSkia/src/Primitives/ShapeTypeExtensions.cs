
/*
 * Treats both free-hand shape types as one category.
 */
namespace Pelberia.Client.Skia.Primitives
{
	public static class ShapeTypeExtensions
	{
		public static bool IsAnyFreeHand(this ShapeType shapeType) => shapeType == ShapeType.FreeHand || shapeType == ShapeType.FreeHandLive;
	}
}
