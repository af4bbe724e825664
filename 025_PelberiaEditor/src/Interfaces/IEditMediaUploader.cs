/*
 * Reports whether an edit has assets to convert or upload and starts its upload asynchronously.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Interfaces;

public interface IEditMediaUploader
{
    bool HasAssetsToConvertOrUpload(CustomerEditState edit);
    Task InitiateUpload(CustomerEditState edit);
}
