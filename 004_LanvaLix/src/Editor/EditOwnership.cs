/*
 * Tells whether an edit is Mine, Sent or Received, numbered 0 to 2.
 */
namespace LanvaLix.Editor
{
    public enum EditOwnership
    {
        Mine = 0,
        Sent = 1,
        Received = 2
    }
}
