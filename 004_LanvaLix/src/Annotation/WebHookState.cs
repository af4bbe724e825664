/*
 * Three web hook states; RegistrationPending is first, so it is the default value.
 */
namespace LanvaLix.Annotation
{
    public enum WebHookState
    {
        RegistrationPending,
        HandlingPending,
        Handled
    }
}
