/*
 * Push setting for received customer edits; null means it is not set.
 */
namespace LanvaLix.Mobile
{
    public sealed class UserPushConfiguration
    {
        public bool? ReceivedCustomerEdit { get; set; }
    }
}
