/*
 * Lets content supply its own edit print data.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ICustomPrintableContent
    {
        PrintEditData GetEditPrintData();
    }
}
