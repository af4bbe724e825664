using System.Threading.Tasks;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>The deep link (QR code or start argument) being followed: the space it names, and the handler that follows it.</summary>
    public class DeepLinkStateHolder : StateHolder<DeepLinkStateHolder>
    {
        public interface ICallbackHandler
        {
            Task GetQRCodeResult(string link);

            Task GetCmdParamResult(string link);

            Task<bool> StartSessionWithQRResult();
        }

        public StateField<string> DeepLinkSpaceIdResult = new StateField<string>(null);

        public ICallbackHandler CallbackHandler { get; set; }
    }
}
