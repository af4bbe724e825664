/*
 * Drag data holding dropped file names. A null list is rejected at construction, and IsEmpty is
 * true when the list has no entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

public class FileNamesListData : DragData
{
    public IEnumerable<string> FileNames { get; }
    public bool IsEmpty => !FileNames?.Any() ?? true;
    
    public FileNamesListData(IEnumerable<string> fileNames)
    {
        FileNames = fileNames ?? throw new ArgumentNullException(nameof(fileNames));
    }
}
