/*
 * A group node in the expression builder tree that holds child expressions joined by its own
 * operator. Its display name is the operator in parentheses, and its emptiness is worked out from
 * its children.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using ReactiveUI;
using Pelberia;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder
{
    public class CompositeExpressionViewModel : ExpressionViewModelBase
    {
        public ReactiveList<ExpressionViewModelBase> Children { get; } = new();

        public CompositeExpressionViewModel(ITagsStateProvider tagsStateProvider, CompositeExpressionViewModel parent)
            : base(tagsStateProvider, parent)
        {
            // Name is computed from Operator, so each Operator change must also raise a Name
            // change, or bound views keep showing the old text.
            this.ObservableForProperty(model => model.Operator).Subscribe(_ => this.RaisePropertyChanged(nameof(Name)))
                .DisposeWith(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the group disposes every child it holds at that moment, so the group
                // owns its children's lifetime.
                Children.DoNow(c => c.Dispose());
            }
            base.Dispose(disposing);
        }

        public override string Name
        {
            get => $"({Operator})";
            set { }
        }

        /// <summary>
        /// A group with no children counts as empty, because All is true on an empty list.
        /// </summary>
        public override bool IsEmpty => Children.All(c => c.IsEmpty);
        /// <summary>
        /// Artificial children such as the Add New placeholder are skipped, and the check recurses
        /// into nested groups at any depth.
        /// </summary>
        public bool ContainsEmptyChild => Children.Any(c => !c.IsArtifical && c.IsEmpty)
                                          || Children.OfType<CompositeExpressionViewModel>()
                                              .Any(c => c.ContainsEmptyChild);
    }
}
