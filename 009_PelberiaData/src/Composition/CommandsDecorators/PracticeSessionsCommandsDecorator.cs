/*
 * After starting each inner command, reports a PracticeSessionChangeRef that carries the edit id.
 * The flag is false for creation and true for deletion.
 */
using LanvaLix.Editor;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class PracticeSessionsCommandsDecorator : IDataPracticeSessionsCommands
{
    private readonly IDataPracticeSessionsCommands _decoratedCommands;
    private readonly  IArgumentVisitor<PracticeSessionChangeRef> _practiceSessionVisitor;

    public PracticeSessionsCommandsDecorator(IDataPracticeSessionsCommands decoratedCommands, IArgumentVisitor<PracticeSessionChangeRef> practiceSessionVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _practiceSessionVisitor = practiceSessionVisitor;
    }

    public Task Create(CreatePracticeSessionRequest practiceSessionRequest)
    {
        // The inner Task is not awaited. The visit therefore runs as soon as the call returns,
        // before the write completes and whether or not it later fails, and the same Task is then
        // handed back to the caller.
        var task = _decoratedCommands.Create(practiceSessionRequest);
        _practiceSessionVisitor.Visit(new PracticeSessionChangeRef(practiceSessionRequest.EditId, false));

        return task;
    }

    public Task<bool> DeleteByEdit(string editId)
    {
        var task = _decoratedCommands.DeleteByEdit(editId);

        _practiceSessionVisitor.Visit(new PracticeSessionChangeRef(editId, true));

        return task;
    }
}
