/*
 * Softball counterpart of BaseballGameDataCommands, identical except that it passes "softball" to
 * the BatballGameCommands base and implements ISoftballGameDataCommands.
 */
#region

using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;

#endregion

namespace Pelberia.Client.Web.Operations.Baseball
{
    public class SoftballGameDataCommands : BatballGameCommands, ISoftballGameDataCommands
    {
        public SoftballGameDataCommands(IWebApiClient webApiClient,
            IWebClientSettings settings, IUriBuilder uriBuilder) :
            base("softball", webApiClient, settings, uriBuilder)
        {
        }
    }
}
