/*
 * Empty base that lets EventManager keep every event in one dictionary.
 */
namespace Pelberia.Editor.Infrastructure.Events;

public class EventBase
{
}
