/*
 * Holds one PIN lookup as three state fields (where the request is, the backend's answer and its
 * HTTP error) beside the two calls the UI makes on the handler.
 */
using BelvoTo.InternalBackend;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The PIN the user entered and the backend's answer; PinManager is its CallbackHandler.
    /// </summary>
    public class PinStateHolder : StateHolder<PinStateHolder>
    {
        public interface ICallbackHandler
        {
            void SendPin(string pin);
            void JoinSpaceFromPinResponse();
        }

        public ICallbackHandler CallbackHandler;

        /// <summary>
        /// Qualified with the namespace because, inside this class, the bare name PinResponseStatus
        /// means this field, not the enum.
        /// </summary>
        public StateField<PinResponseStatus> PinResponseStatus = new StateField<PinResponseStatus>(SynergyAppState.PinResponseStatus.Idle, nameof(PinResponseStatus));
        public StateField<PinResponse> PinResponse = new StateField<PinResponse>(null);
        public StateField<SynergyHttpError> PinResponseError = new StateField<SynergyHttpError>(null);
    }
}
