/*
 * Answers whether an edit is unseen, streams unseen changes as an observable and enumerates all
 * unseen edit ids.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
    public interface IUnseenEditsQuery
    {
        bool IsUnseen(string editId);
        IObservable<UnseenChange> UnseenChanges { get; }
        IEnumerable<string> GetAllUnseenEditIds();
    }
}
