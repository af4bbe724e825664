/*
 * Observable Avalonia list type for DataGridHeader items, with no added members.
 */
using Avalonia.Collections;

namespace Pelberia.Controls
{
    public class DataGridHeadersCollection : AvaloniaList<DataGridHeader>
    {
    }
}
