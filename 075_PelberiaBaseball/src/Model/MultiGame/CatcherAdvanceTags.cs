/*
 * Wraps a source CatcherInfo record as read-only catcher tags, copying its block and throw flags.
 */
namespace Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;

public class CatcherAdvanceTags : IReadOnlyCatcherAdvancedTags
{
    public CatcherAdvanceTags(CatcherInfo catcherInfo)
    {
        // A null record leaves both flags null rather than failing.
        if (catcherInfo != null)
        {
            this.Blocks = catcherInfo.CatcherBlock;
            this.Throws = catcherInfo.CatcherThrow;
        }
    }

    public IAtBatEvent Event { get; }

    public bool? Blocks { get; }

    public bool? Throws { get; }
}
