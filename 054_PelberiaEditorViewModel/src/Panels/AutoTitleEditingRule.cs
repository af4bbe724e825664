/*
 * Declares an abstract record contract: CanExecute reports whether a rule applies, and TryExecute
 * asynchronously produces the clip row view models it yields.
 */
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Panels;

public abstract record AutoTitleEditingRule
{
    public abstract Task<IEnumerable<CustomerClipRowBaseViewModel>> TryExecute();

    public abstract bool CanExecute();
}
