/*
 * Describes an entity that exposes its id, its aggregate root type and a game.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Baseball.Model
{
    public interface IAggregateRoot
    {
        EntityId Id { get; }

        AggregateRootType AggregateRootType { get; }

        Pelberia.Baseball.Model.Games.Game Game { get; }
    }
}
