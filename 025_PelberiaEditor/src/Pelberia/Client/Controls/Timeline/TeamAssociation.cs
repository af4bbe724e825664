/*
 * Byte-sized team side marker: Home is 0, Away is 1.
 */
namespace Pelberia.Client.Controls.Timeline;

public enum TeamAssociation : byte
{
    Home,
    Away
}
