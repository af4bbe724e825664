/*
 * A placeholder shown where a group has no expressions, with fixed text and a hidden operator. It
 * is always empty, and writes to Name and Operator are ignored. It is not artificial, so a
 * parent's ContainsEmptyChild reports it.
 */
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

public class EmptyExpressionPlaceholderViewModel : ExpressionViewModelBase
{
    public EmptyExpressionPlaceholderViewModel(CompositeExpressionViewModel parent) : base(null, parent)
    {
        
    }
    
    public override string Name
    {
        get => "Add some expression here...";
        set { }
    }
    public override bool IsEmpty => true;
    public override bool ShowOperator => false;
    public override LogicalOperator Operator { get => default; set { } }
}
