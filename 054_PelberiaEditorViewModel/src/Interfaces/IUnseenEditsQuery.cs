/*
 * Reads unseen state: checks one edit id, lists all unseen ids, and pushes UnseenChange
 * notifications as an observable stream.
 */
using System;
using System.Collections.Generic;
using Pelberia.Editor.Infrastructure.Services.Media.Local;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IUnseenEditsQuery
    {
        bool IsUnseen(string editId);

        IObservable<UnseenChange> UnseenChanges { get; }
        IEnumerable<string> GetAllUnseenEditIds();
    }
}
