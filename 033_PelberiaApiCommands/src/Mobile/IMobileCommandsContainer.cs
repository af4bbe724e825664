/*
 * Exposes the push registration commands through a single read-only property.
 */
namespace Pelberia.Api.Commands.Mobile
{
    public interface IMobileCommandsContainer
    {
        IPushRegistrationCommands PushRegistration { get; }
    }
}
