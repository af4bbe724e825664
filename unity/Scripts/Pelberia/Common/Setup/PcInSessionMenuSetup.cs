namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The desktop (PC) in-session menu: the common one, which follows the room the user joins and
    /// leaves; the desktop has no extra room hooks.
    /// </summary>
    public class PcInSessionMenuSetup : InSessionMenuSetup
    {
    }
}
