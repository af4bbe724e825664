/*
 * Holds the dragged item indexes as an array; a null sequence yields an empty array, never null.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Avalonia.DragDrop;

namespace Pelberia.Editor.ViewModel.DragDrop;

public class ItemsListDragData : DragData
{
  public int[] Indexes { get; private set; }

  public ItemsListDragData(IEnumerable<int> indexes)
  {
    Indexes = indexes?.ToArray() ?? [];
  }
}
