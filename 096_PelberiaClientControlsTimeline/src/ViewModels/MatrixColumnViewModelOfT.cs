/*
 * Matrix column carrying a typed data item, set once at construction, alongside its owner and
 * index.
 */
namespace Pelberia.Client.Controls.Timeline.ViewModels;

public class MatrixColumnViewModel<TData> : MatrixColumnViewModel
{
    public TData Data { get; private set; }
    
    public MatrixColumnViewModel(TData data, MatrixViewModel dataContext, uint columnIndex)
        : base(dataContext, columnIndex)
    {
        Data = data;
    }
}
