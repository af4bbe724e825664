/*
 * Declares a single parameterless Setup step for asset download authentication.
 */
namespace Pelberia.Editor.Services.Security
{
    public interface IAssetDownloadAuthenticationService
    {
        void Setup();
    }
}
