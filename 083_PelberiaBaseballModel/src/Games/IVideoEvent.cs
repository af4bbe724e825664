/*
 * Lets an event that carries video hand out its asset collection.
 */
namespace Pelberia.Baseball.Model.Games
{
    public interface IVideoEvent
    {
        IEventAssetsCollection Assets { get; }
    }
}
