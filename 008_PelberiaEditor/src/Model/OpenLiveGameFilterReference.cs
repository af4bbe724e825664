/*
 * Filter reference that is created with no edit id and no clip id.
 */
namespace Pelberia.Editor.Model;

public class OpenLiveGameFilterReference : EditFilterReference
{
    public OpenLiveGameFilterReference()
        : base()
    { }
}
