/*
 * Baseball variant of BatballGameCommands; its only behaviour is passing the literal "baseball" to
 * the shared base, the sole difference from SoftballGameDataCommands.
 */
#region

using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations.Baseball;

#endregion

namespace Pelberia.Client.Web.Operations.Baseball
{
    public class BaseballGameDataCommands : BatballGameCommands, IBaseballGameDataCommands
    {
        public BaseballGameDataCommands(IWebApiClient webApiClient,
            IWebClientSettings settings, IUriBuilder uriBuilder) :
            base("baseball", webApiClient, settings, uriBuilder)
        {
        }
    }
}
