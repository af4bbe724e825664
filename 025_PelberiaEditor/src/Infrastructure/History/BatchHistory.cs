using Pelberia.Client.History;

namespace Pelberia.Editor.Infrastructure.History;

public class BatchHistory : MultilevelHistory
{
    public BatchHistory() : base(null)
    {
        MaxLevel = 1000; //the batch will be played back or undone fully when committed
    }

    public void BatchUndo()
    {
        while (CanUndo)
        {
            Undo();
        }
    }

    public void BatchRedo()
    {
        while (CanRedo)
        {
            Redo();
        }
    }
}
