/*
 * Collects the content items that an export works on.
 */
using System.Threading.Tasks;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IExportCollector
{
    /// <summary>
    /// Both flags default to false, so a call with no arguments asks for every item without full
    /// media.
    /// </summary>
    Task<IExportContent[]> GetItems(bool selectedOnly = false, bool fullMedia = false);

    bool IsAnyClipSelected();

    bool CanExportVideoSegments { get; }
}
