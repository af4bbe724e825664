  /*
   * Holds the dragged folder view models as drag data, taken once as an array when the drag
   * starts.
   */
  using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.Panels.Folders;

namespace Pelberia.Editor.ViewModel.DragDrop;

public class FoldersListDragData : DragData
{
  public FolderViewModel[] Folders { get; private set; }

  public FoldersListDragData(IEnumerable<FolderViewModel> folderViewModels)
  {
    // A null sequence becomes an empty array, so Folders is never null.
    Folders = folderViewModels?.ToArray() ?? [];
  }
}
