/*
 * Exposes a settable integer order.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IOrdered
{
    int Order { get; set; }
}
