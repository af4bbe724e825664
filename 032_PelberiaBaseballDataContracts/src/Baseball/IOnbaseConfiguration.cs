/*
 * Declares a read-write contract naming the BaseballEventPlayer that occupies first, second and
 * third base.
 */
using Pelberia.Baseball.DataContracts.Sport;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public interface IOnbaseConfiguration
    {
        BaseballEventPlayer On1B { get; set; }
        BaseballEventPlayer On2B { get; set; }
        BaseballEventPlayer On3B { get; set; }
    }
}
