/*
 * Wraps the single push-registration command object in an IMobileCommandsContainer; it is set once
 * by the constructor and is read-only afterwards.
 */
namespace Pelberia.Api.Commands.Mobile
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="MobileCommandsContainer"]/*'/>
    /// </summary>
    public class MobileCommandsContainer : IMobileCommandsContainer
    {
        /// <inheritdoc/>
        public IPushRegistrationCommands PushRegistration { get; }

        public MobileCommandsContainer(IPushRegistrationCommands pushRegistration)
        {
            PushRegistration = pushRegistration;
        }
    }
}
