/*
 * Pairs a condition yielding an optional value with an async edit that consumes that value to
 * produce clip rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData.Kernel;

namespace Pelberia.Editor.ViewModel.Panels;

public record AutoTitleEditingRule<T>(
    Func<Optional<T>> Condition,
    Func<T,Task<IEnumerable<CustomerClipRowBaseViewModel>>> EditOperation) : AutoTitleEditingRule
{
    /// <inheritdoc />
    public override bool CanExecute()
    {
        return Condition().HasValue;
    }

    /// <inheritdoc />
    public override async Task<IEnumerable<CustomerClipRowBaseViewModel>> TryExecute()
    {
        // The condition is evaluated again here instead of reusing the CanExecute result, so its
        // outcome may differ between the two calls.
        var value = Condition();
        if(!value.HasValue) throw new InvalidOperationException("Cannot execute, Condition is not met.");
        return await EditOperation(value.Value);
    }
}
