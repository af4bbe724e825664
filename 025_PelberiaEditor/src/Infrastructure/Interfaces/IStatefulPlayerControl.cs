/*
 * Paired enter and exit calls for a stateful pause keyed by a source id and for an induced play
 * that takes no key, plus a query for stateful pause.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IStatefulPlayerControl
    {
        void EnterStatefulPause(string sourceId);
        void ExitStatefulPause(string sourceId);

        void EnterInducedPlay();
        void ExitInducedPlay();

        bool IsStatefulPause();
    }
}
