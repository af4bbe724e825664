/*
 * Contract for checking a customer edit for assets to convert or upload, then starting that upload
 * asynchronously.
 */
using Pelberia.Editor.Model;
using Pelberia.Data;
using LanvaLix;

namespace Pelberia.Editor.ViewModel.Interfaces;

public interface IEditMediaUploader
{
    bool HasAssetsToConvertOrUpload(CustomerEditState edit);

    Task InitiateUpload(CustomerEditState edit);
}
