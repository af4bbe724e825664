/*
 * Wraps a multi-game at-bat event with wrapper state, and can clone itself.
 */
namespace Pelberia.Baseball.Model.MultiGame;
public interface IAtBatEventWrapper : IAtBatEventWrapperBase
{
    IMultiGameAtBatEvent AtBatEvent { get; }

    IAtBatEventWrapper Clone();
}
