/*
 * Declares creation of local capture events, singly or as a sequence, and update of a single
 * event; no delete operation is declared here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Data.Commands;

public interface IDataLocalCaptureEventsCommands
{
    Task Create(LocalCaptureEvent localCaptureEvent);

    Task Create(IEnumerable<LocalCaptureEvent> localCaptureEvents);

    Task Update(LocalCaptureEvent localCaptureEvent);
}
