/*
 * Adds an IsRegistered flag to the edit id payload; the constructor sets both values.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Model.Events;
public class AutoSavedEditRegistrationEventArgs : EditIdEventArgs
{
    public bool IsRegistered { get; }

    public AutoSavedEditRegistrationEventArgs(string editId, bool isRegistered) : base(editId)
    {
        IsRegistered = isRegistered;
    }
}
