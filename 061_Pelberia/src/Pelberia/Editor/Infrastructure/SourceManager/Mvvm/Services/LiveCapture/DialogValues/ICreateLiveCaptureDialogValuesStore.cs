/*
 * Saves and reloads values of the live capture and import edit dialogs, with one Save overload and
 * one load method per dialog kind.
 */
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues
{
    public interface ICreateLiveCaptureDialogValuesStore
    {
        Task Save(CreateLiveCaptureDialogValues values);

        Task Save(CreateImportEditDialogValues values);

        Task<CreateLiveCaptureDialogValues> LoadLiveCaptureValues();

        Task<CreateImportEditDialogValues> LoadImportEditValues();

        void Clear();
    }
}
