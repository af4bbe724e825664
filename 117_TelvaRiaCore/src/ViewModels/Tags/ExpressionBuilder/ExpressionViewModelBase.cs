/*
 * Base for every node in the expression builder tree. It holds the reactive properties views bind
 * to: name, operator, operator visibility, drop permission and the parent group. When a tags state
 * provider is given, each later Operator change is announced through
 * ExpressionsLogicalOperatorChanged. Placeholders pass null, so they send nothing. Subclasses
 * decide emptiness and may pin Name or Operator by overriding them.
 */
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Tags;
using Pelberia.Common;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder
{
    public abstract class ExpressionViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Null for placeholder nodes, which turns off the change notification set up in the
        /// constructor.
        /// </summary>
        private readonly ITagsStateProvider _tagsStateProvider;
        private string _name;
        private LogicalOperator _operator;
        private bool _showOperator;
        private bool _allowDrop;
        private CompositeExpressionViewModel _parent;

        public ExpressionViewModelBase(ITagsStateProvider tagsStateProvider, CompositeExpressionViewModel parent)
        {
            _tagsStateProvider = tagsStateProvider;
            Parent = parent;

            // Every node starts as And, and this is set before subscribing. For placeholders the
            // virtual override swallows the write.
            Operator = LogicalOperator.And;

            if (_tagsStateProvider != null)
            {
                // WhenAnyValue first emits the current value (And). Skip(1) drops that emission,
                // so only real later changes send a notification.
                this.WhenAnyValue(vm => vm.Operator)
                    .Skip(1)
                    .SafeSubscribe(_ =>
                    {
                        _tagsStateProvider.ExpressionsLogicalOperatorChanged.Send();
                    }).DisposeWith(this);
            }
        }

        public CompositeExpressionViewModel Parent
        {
            get => _parent;
            set => this.RaiseAndSetIfChanged(ref _parent, value);
        }

        public virtual string Name
        {
            get => _name;
            set => this.RaiseAndSetIfChanged(ref _name, value);
        }

        public virtual LogicalOperator Operator
        {
            get => _operator;
            set => this.RaiseAndSetIfChanged(ref _operator, value);

        }

        public virtual bool ShowOperator
        {
            get => _showOperator;
            set => this.RaiseAndSetIfChanged(ref _showOperator, value);
        }

        public bool AllowDrop
        {
            get => _allowDrop;
            set => this.RaiseAndSetIfChanged(ref _allowDrop, value);
        }

        /// <summary>
        /// The Add New placeholder overrides this to true so that ContainsEmptyChild ignores it.
        /// </summary>
        public virtual bool IsArtifical => false;
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// Same as assigning Parent: a change notification is raised only when the new group
        /// differs.
        /// </summary>
        public void UpdateParent(CompositeExpressionViewModel parent)
        {
            Parent = parent;
        }
    }
}
