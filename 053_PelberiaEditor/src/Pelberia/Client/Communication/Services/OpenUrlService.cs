/*
 * Satisfies the URL-opening interface by forwarding each call unchanged to the static platform
 * helper.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Client.Communication.Interfaces;

namespace Pelberia.Client.Communication.Services
{
    public class OpenUrlService : IOpenUrlService
    {
        public Task OpenUrl(String url) => PlatformUtilities.OpenUrlAsync(url);
    }
}
