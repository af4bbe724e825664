/*
 * The Add New placeholder node. It is always empty and marked artificial, so ContainsEmptyChild
 * ignores it. Its text is fixed, its operator is hidden, and writes to Name and Operator are
 * discarded.
 */
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

public class NewExpressionPlaceholderViewModel : ExpressionViewModelBase
{
    public NewExpressionPlaceholderViewModel(CompositeExpressionViewModel parent) : base(null, parent)
    {
    }

    public override string Name
    {
        get => "Add New";
        set { }
    }

    public override bool IsEmpty => true;
    public override bool IsArtifical => true;
    public override bool ShowOperator => false;
    public override LogicalOperator Operator { get => default; set { } }
}
