using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Interfaces;

public interface ISelectedFolderService
{
        /// <summary>
        /// We allow each panel to remember the last folder selection
        /// this method provides that information
        /// </summary>
        /// <param name="editType"></param>
        /// <returns></returns>
        string GetSelectedFolder(EditType editType);
}
