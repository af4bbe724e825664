/*
 * Turns a collection of expression view models into one string.
 */
using System.Collections.Generic;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

public interface IExpressionViewModelBuilder
{
    string Build(IReadOnlyCollection<ExpressionViewModelBase> expressions);
}
