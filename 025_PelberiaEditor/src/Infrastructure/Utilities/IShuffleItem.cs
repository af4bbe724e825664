/*
 * Order has only a getter while ShuffleOrder is settable, so shuffling changes ShuffleOrder and
 * not Order.
 */
namespace Pelberia.Editor.Infrastructure.Utilities
{
    public interface IShuffleItem
    {
        int ShuffleOrder { get; set; }
        int Order { get; }
    }
}
