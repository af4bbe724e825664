/*
 * Describes the practice root view model. It has reactive commands for selecting a session search
 * item or a label, and searches that return untyped results for a term.
 */
using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public interface IPracticeViewModel : IRootViewModel
{
    ReactiveCommandBase<PracticeSessionSearchItem, Unit> SelectSearchItemCommand { get; }

    ReactiveCommandBase<string, Unit> SelectLabelCommand { get; }

    IEnumerable<object> SearchLabels(string searchTerm);
    
    IEnumerable<object> SearchTeamsAndPlayers(string searchTerm);
}
