/*
 * Implements the URL-opening service by passing the URL to the macOS helper, which ignores
 * non-absolute URLs.
 */
using System.Threading.Tasks;
using System.Runtime.Versioning;
using Pelberia.Client.Communication.Interfaces;

namespace Pelberia.Client.Communication.Services
{
    [SupportedOSPlatform("macos")]
    public class OpenUrlService : IOpenUrlService
    {
        public Task OpenUrl(string url)
        {
            return PlatformUtilities.OpenUrlAsync(url);
        }
    }
}
