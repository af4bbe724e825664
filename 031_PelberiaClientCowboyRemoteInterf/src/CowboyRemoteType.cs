/*
 * Names remote kinds: none, or models with eight or fourteen buttons.
 */
namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public enum CowboyRemoteType
    {
        RemoteTypeNone,
        RemoteType8Buttons,
        RemoteType14Buttons
    }
}
