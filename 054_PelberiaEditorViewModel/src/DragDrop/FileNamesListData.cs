using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.DragDrop;

public class FileNamesListData : DragData
{
    public IEnumerable<string>? FileNames { get; }

    /// <summary>
    /// FileNames is never null here because the constructor rejects null, so this checks only for
    /// an empty sequence.
    /// </summary>
    public bool IsEmpty => !(FileNames?.Any() ?? false);

    /// <summary>
    /// Initializes a new instance of the <see cref="FileNamesListData"/> class.
    /// </summary>
    /// <param name="fileNames">A string array of file names.</param>
    public FileNamesListData(IEnumerable<string> fileNames)
    {
        FileNames = fileNames ?? throw new ArgumentNullException(nameof(fileNames));
    }
}
