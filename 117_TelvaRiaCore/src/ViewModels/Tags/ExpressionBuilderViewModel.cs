/*
 * Holds an editable tree of filter expression view models for one tag and turns it into a
 * TagPlaceholder that is sent through the tags state provider. The top-level Expressions list and
 * each composite's Children end with a new-expression placeholder, and edits insert before it,
 * replace items in place, move items or remove them. After each tree change the top-level list is
 * pushed through _expressionsUpdated, which drives whether submit is enabled and, once SetContext
 * has posted its subscription, regenerates Name. SetContext loads a tag or resets for Add mode,
 * and Edit-mode submit depends on the tag it stored.
 */
using Pelberia;
using Avalonia.Threading;
using ReactiveUI;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TagPlaceholder = TelvaRia.Model.DataFilters.Expressions.TagPlaceholder;

namespace TelvaRia.Core.ViewModels.Tags
{
    public class ExpressionBuilderViewModel : ViewModelBase, IExpressionBuilderViewModel
    {
        /// <summary>
        /// Carries the top-level list after each tree edit, delivered on the main-thread scheduler.
        /// It does not replay, so CanExecuteSubmit starts with false and
        /// SubscribeToExpressionChanges seeds itself with the current list.
        /// </summary>
        private readonly ISubject<ReactiveList<ExpressionViewModelBase>> _expressionsUpdated =
            new ScheduledSubject<ReactiveList<ExpressionViewModelBase>>(RxApp.MainThreadScheduler);

        private readonly ITagsStateProvider _tagsStateProvider;
        private readonly IAppNavigationStateProvider _navigationStateProvider;
        private readonly IExpressionViewModelBuilderFactory _expressionViewModelBuilderFactory;
        private readonly IExpressionViewModelConverterFactory _expressionViewModelConverterFactory;
        private readonly IReportExpressionConverter _reportExpressionConverter;

        private string _name;
        private ViewMode _viewMode;
        /// <summary>
        /// Set only when SetContext runs in Edit mode; EditTag updates this same instance rather
        /// than creating a new tag.
        /// </summary>
        private TagPlaceholder _editedTag;
        private ExpressionViewModelBase _selectedExpression;

        /// <summary>
        /// Name-regeneration subscription; disposed at the start of each SetContext before a new
        /// one is posted.
        /// </summary>
        private IDisposable _expressionChangesSubscription;

        public ExpressionBuilderViewModel(
            ITagsStateProvider tagsStateProvider,
            IAppNavigationStateProvider navigationStateProvider,
            IReportExpressionConverter reportExpressionConverter,
            IExpressionViewModelConverterFactory expressionViewModelConverterFactory,
            IExpressionViewModelBuilderFactory expressionViewModelBuilderFactory)
        {
            _tagsStateProvider = tagsStateProvider;
            _navigationStateProvider = navigationStateProvider;
            _reportExpressionConverter = reportExpressionConverter;
            _expressionViewModelConverterFactory = expressionViewModelConverterFactory;
            _expressionViewModelBuilderFactory = expressionViewModelBuilderFactory;

            // Starts with only the top-level new-expression placeholder, so the view has an entry
            // point before SetContext is called.
            Expressions = new ReactiveList<ExpressionViewModelBase>
            {
                GetInitialExpression()
            };

            // Submit is enabled only while CanExecuteSubmit reports a complete tree; cancel has no
            // condition.
            SubmitTagsCommand = ReactiveCommandFactory.Create(CanExecuteSubmit(), SubmitTags);
            CancelTagsCommand = ReactiveCommandFactory.Create(CancelTags);
            // The add commands receive the clicked placeholder and use only its Parent to pick the
            // container; remove receives the expression to drop.
            AddEmptyExpressionCommand = ReactiveCommandFactory.Create<ExpressionViewModelBase>(AddEmptyExpression);
            AddCompositeExpressionCommand = ReactiveCommandFactory.Create<ExpressionViewModelBase>(AddCompositeExpression);
            RemoveExpressionCommand = ReactiveCommandFactory.Create<ExpressionViewModelBase>(RemoveExpressionFromTree);

            // Only tags added and going back while this builder is open count: the bus's latest
            // values (null before any was sent) are not replayed, which would fail on a null tag
            // or, coming after SetContext, clear the tag being edited.
            tagsStateProvider.AddTagsToBuilder.AsObservable(this, false).SafeSubscribe(tags =>
            {
                OnTagsAdded(tags);
            }).DisposeWith(this);

            tagsStateProvider.AddMultipleTagsToBuilder.AsObservable(this, false).SafeSubscribe(tags =>
            {
                OnMultipleTagsAdded(tags);
            }).DisposeWith(this);

            navigationStateProvider.GoBack.AsObservable(this, false).SafeSubscribe(_ =>
            {
                OnGoBack();
            }).DisposeWith(this);

            // default predefined viewmode.
            ViewMode = ViewMode.Add;
        }

        /// <summary>
        /// Each expression view model is disposed before the list is cleared, as RestoreTagFilters
        /// and OnGoBack also do when they discard a tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Expressions.DoNow(e => e.Dispose());
                Expressions.Clear();
            }
            base.Dispose(disposing);
        }

        public string Name
        {
            get => _name;
            set => this.RaiseAndSetIfChanged(ref _name, value);
        }

        #region Properties

        public ViewMode ViewMode
        {
            get => _viewMode;
            private set => this.RaiseAndSetIfChanged(ref _viewMode, value);
        }

        public ReactiveList<ExpressionViewModelBase> Expressions { get; }

        public ExpressionViewModelBase SelectedExpression
        {
            get => _selectedExpression;
            set => this.RaiseAndSetIfChanged(ref _selectedExpression, value);
        }

        #endregion

        #region Commands

        public ReactiveCommand<Unit> SubmitTagsCommand { get; }

        public ReactiveCommand<Unit> CancelTagsCommand { get; }

        public ReactiveCommand<Unit> AddEmptyExpressionCommand { get; }

        public ReactiveCommand<Unit> AddCompositeExpressionCommand { get; }

        public ReactiveCommand<Unit> RemoveExpressionCommand { get; }

        #endregion

        /// <summary>
        /// In Edit mode tag must be non-null, because its Name is read. The old name subscription
        /// is disposed first, so rebuilding the tree and setting Name here do not trigger a
        /// regenerated name.
        /// </summary>
        public void SetContext(TagPlaceholder tag, ViewMode viewMode)
        {
            _expressionChangesSubscription?.Dispose();

            ViewMode = viewMode;
            RestoreTagFilters(tag);
            _expressionsUpdated.OnNext(Expressions);

            if (viewMode == ViewMode.Edit)
            {
                _editedTag = tag;
                Name = tag.Name;
            }
            else
            {
                _editedTag = null;
                Name = string.Empty;
            }

            // The new subscription is created through a Background-priority dispatcher post, so it
            // starts only after the UI thread has handled higher-priority work.
            Dispatcher.UIThread.Post(SubscribeToExpressionChanges, DispatcherPriority.Background);
        }

        /// <summary>
        /// Drag-and-drop move: the source leaves its container and takes the target's slot,
        /// adopting the target's parent; both containers get their operator flags recomputed.
        /// </summary>
        public void ChangeExpressionPlacement(ExpressionViewModelBase sourceExpression, ExpressionViewModelBase targetExpression)
        {
            var sourceContainer = sourceExpression.Parent != null ? sourceExpression.Parent.Children : Expressions;
            var targetContainer = targetExpression.Parent != null ? targetExpression.Parent.Children : Expressions;

            // The index is read before the source is removed. In one list [A, B, C], moving A onto
            // C gives index 2, then [B, C], then [B, C, A]; moving C onto A gives [C, A, B]. So
            // moving down lands after the target and moving up lands before it.
            var index = targetContainer.IndexOf(targetExpression);

            sourceContainer.Remove(sourceExpression);
            UpdateShowOperatorFlag(sourceContainer);

            targetContainer.Insert(index, sourceExpression);
            // Without this, later edits would look up the old Parent.Children as the item's
            // container.
            sourceExpression.UpdateParent(targetExpression.Parent);
            UpdateShowOperatorFlag(targetContainer);

            _expressionsUpdated.OnNext(Expressions);
        }

        /// <summary>
        /// Enables drop on every expression, then disables it on the dragged one and its whole
        /// subtree. It also disables it on artificial items in the dragged item's own container.
        /// </summary>
        public void UpdateAllowDropProperties(ExpressionViewModelBase sourceExpression)
        {
            Expressions.DoNow(expression => SetAllowDropRecursive(expression, true));
            SetAllowDropRecursive(sourceExpression, false);
            (sourceExpression.Parent != null ? sourceExpression.Parent.Children : Expressions)
                .Where(expression => expression.IsArtifical)
                .DoNow(expression => { expression.AllowDrop = false; });
        }

        public void ClearAllowDropProperties()
        {
            Expressions.DoNow(expression => SetAllowDropRecursive(expression, false));
        }

        /// <summary>
        /// Walks composites depth-first, so every nested child gets the same flag.
        /// </summary>
        private void SetAllowDropRecursive(ExpressionViewModelBase expression, bool allowDrop)
        {
            expression.AllowDrop = allowDrop;
            if (expression is CompositeExpressionViewModel composite)
            {
                composite.Children.DoNow(c => SetAllowDropRecursive(c, allowDrop));
            }
        }

        /// <summary>
        /// Discards the current tree. A null tag gives the single starting placeholder, and
        /// otherwise the tag's report expression is converted back into view models.
        /// </summary>
        private void RestoreTagFilters(TagPlaceholder tag)
        {
            Expressions.DoNow(e => e.Dispose());
            Expressions.Clear();
            if (tag == null)
            {
                Expressions.Add(GetInitialExpression());
            }
            else
            {
                var expressions = _expressionViewModelConverterFactory
                    .GetConverter()
                    .Convert(tag.ReportExpression);

                Expressions.AddRange(expressions);
                // Converted expressions carry no placeholders, so trailing ones are added at every
                // level for the builder's insert logic.
                AddNewExpressionPlaceholders(Expressions);
            }
        }

        /// <summary>
        /// Appends a new-expression placeholder to the list, then recurses into each composite with
        /// that composite as parent, so each level gets its own entry point. The placeholder just
        /// added is not a composite, so OfType skips it.
        /// </summary>
        private void AddNewExpressionPlaceholders(ReactiveList<ExpressionViewModelBase> expressions,
            CompositeExpressionViewModel parent = null)
        {
            expressions.Add(new NewExpressionPlaceholderViewModel(parent));
            UpdateShowOperatorFlag(expressions);

            var compositeExpressions = expressions.OfType<CompositeExpressionViewModel>();
            foreach (var compositeExpression in compositeExpressions)
            {
                AddNewExpressionPlaceholders(compositeExpression.Children, compositeExpression);
            }
        }

        #region StateProvider Handlers

        /// <summary>
        /// Resets only the tree to the starting placeholder; Name, ViewMode and _editedTag are left
        /// as they are.
        /// </summary>
        private void OnGoBack()
        {
            Expressions.DoNow(e => e.Dispose());
            Expressions.Clear();
            Expressions.Add(GetInitialExpression());
        }

        /// <summary>
        /// Only Add and Edit produce a tag; any other view mode just navigates away.
        /// LeaveQueryBuilder is sent before GoBack, matching CancelTags.
        /// </summary>
        private void SubmitTags()
        {
            switch (ViewMode)
            {
                case ViewMode.Add:
                    AddTag();
                    break;
                case ViewMode.Edit:
                    EditTag();
                    break;
            }

            _navigationStateProvider.LeaveQueryBuilder.Send();
            _navigationStateProvider.GoBack.Send<ExpressionBuilderViewModel>();
        }

        /// <summary>
        /// A null, empty or whitespace Name is replaced by the text the string builder renders from
        /// the current tree.
        /// </summary>
        private void AddTag()
        {
            var tag = new TagPlaceholder
            {
                ReportExpression = _reportExpressionConverter.ConvertToReportExpression(Expressions),
                Name = string.IsNullOrWhiteSpace(Name) ? GetExpressionsName() : Name
            };

            _tagsStateProvider.AddTag.Send(tag);
        }

        /// <summary>
        /// Relies on SetContext having stored the tag in Edit mode; the same instance is changed
        /// and then sent through EditTag.
        /// </summary>
        private void EditTag()
        {
            var tag = _editedTag;
            tag.ReportExpression = _reportExpressionConverter.ConvertToReportExpression(Expressions);
            tag.Name = string.IsNullOrWhiteSpace(Name) ? GetExpressionsName() : Name;

            _tagsStateProvider.EditTag.Send(tag);
        }

        private void CancelTags()
        {
            _navigationStateProvider.LeaveQueryBuilder.Send();
            _navigationStateProvider.GoBack.Send<ExpressionBuilderViewModel>();
        }

        /// <summary>
        /// A selected empty placeholder or simple expression is replaced in place. Otherwise the
        /// new expression is added to a container, and the trailing placeholder is selected.
        /// </summary>
        private void OnTagsAdded(IFilter filter, LogicalOperator logicalOperator = LogicalOperator.And)
        {
            ExpressionViewModelBase exprToReplace = null;
            if (SelectedExpression is EmptyExpressionPlaceholderViewModel ||
                SelectedExpression is SimpleExpressionViewModel)
            {
                exprToReplace = SelectedExpression;
            }

            // With a composite or trailing placeholder selected, the new expression becomes its
            // sibling, not its child; with nothing selected it goes to the top level.
            var parent = exprToReplace != null ? exprToReplace.Parent : SelectedExpression?.Parent;
            var newExpressionViewModel = new SimpleExpressionViewModel(_tagsStateProvider, filter, parent)
            {
                Operator = logicalOperator
            };

            if (exprToReplace != null)
            {
                ReplaceExpressionInTree(exprToReplace, newExpressionViewModel);
            }
            else
            {
                AddExpressionToTree(newExpressionViewModel, selectLast: true);
            }
        }

        /// <summary>
        /// The first tag gets FirstOperator and each later one ChainOperator. For example, three
        /// tags give FirstOperator, ChainOperator, ChainOperator. Each pass goes through
        /// OnTagsAdded, so where a tag goes depends on the selection the previous pass left.
        /// </summary>
        private void OnMultipleTagsAdded(AddMultipleTagsArgs addArgs)
        {
            for (var i = 0; i < addArgs.Tags.Count; i++)
            {
                var logicalOperator = (i == 0)
                    ? addArgs.FirstOperator
                    : addArgs.ChainOperator;

                var tag = addArgs.Tags.ElementAt(i);
                OnTagsAdded(tag, logicalOperator);
            }
        }

        #endregion

        #region CommandHandlers

        /// <summary>
        /// The empty placeholder goes into the clicked placeholder's container, just before it, and
        /// is selected so the next added tag fills it.
        /// </summary>
        private void AddEmptyExpression(ExpressionViewModelBase newExprPlaceholder)
        {
            var parent = newExprPlaceholder.Parent;
            AddExpressionToTree(new EmptyExpressionPlaceholderViewModel(parent), selectAdded: true);
        }

        /// <summary>
        /// A new composite starts with an empty placeholder to fill and its own trailing
        /// placeholder. It defaults to And.
        /// </summary>
        private void AddCompositeExpression(ExpressionViewModelBase newExprPlaceholder)
        {
            var parent = newExprPlaceholder.Parent;
            var compositeExpression = new CompositeExpressionViewModel(_tagsStateProvider, parent)
            {
                Operator = LogicalOperator.And
            };

            compositeExpression.Children.Add(new EmptyExpressionPlaceholderViewModel(compositeExpression));
            compositeExpression.Children.Add(new NewExpressionPlaceholderViewModel(compositeExpression));

            AddExpressionToTree(compositeExpression);
            // Selecting the empty child makes the next added tag replace it, building inside the
            // composite.
            SelectedExpression = compositeExpression.Children.OfType<EmptyExpressionPlaceholderViewModel>().First();
        }

        #endregion

        /// <summary>
        /// Inserts before the container's last item, expected to be its new-expression placeholder.
        /// An empty container would give index -1.
        /// </summary>
        private void AddExpressionToTree(ExpressionViewModelBase newExpression, bool selectAdded = false,
            bool selectLast = false)
        {
            // Non-short-circuit & on two bools gives the same result as &&; setting both flags is
            // rejected.
            if (selectAdded & selectLast)
            {
                throw new ArgumentException("Can't select both expressions");
            }

            var container = newExpression.Parent?.Children ?? Expressions;
            // For example, [A, B, +] has Count 3, so insertion at 2 gives [A, B, new, +].
            container.Insert(container.Count - 1, newExpression);

            if (selectAdded)
            {
                SelectedExpression = newExpression;
            }

            if (selectLast)
            {
                // Last() is the trailing placeholder, so the next tag added without a new
                // selection lands after this one.
                SelectedExpression = container.Last();
            }

            UpdateShowOperatorFlag(container);
            _expressionsUpdated.OnNext(Expressions);
        }

        /// <summary>
        /// Swaps one expression for another at the same position in its container, then fixes
        /// selection and operator flags.
        /// </summary>
        private void ReplaceExpressionInTree(ExpressionViewModelBase exprToReplace,
            ExpressionViewModelBase newExpression)
        {
            var container = exprToReplace.Parent?.Children ?? Expressions;
            // Inserting before removing keeps the slot. For example, [A, E, +] replacing E: index
            // 1, giving [A, S, E, +] and then [A, S, +].
            container.Insert(container.IndexOf(exprToReplace), newExpression);
            container.Remove(exprToReplace);

            if (exprToReplace is EmptyExpressionPlaceholderViewModel)
            {
                // A filled empty placeholder moves selection to the trailing placeholder. A
                // replaced simple expression leaves the new one selected.
                SelectedExpression = container.Last();
            }
            else
            {
                SelectedExpression = newExpression;
            }

            // Disposed only after it has left the container and selection has moved off it.
            exprToReplace.Dispose();
            UpdateShowOperatorFlag(container);
            _expressionsUpdated.OnNext(Expressions);
        }

        /// <summary>
        /// Selection is cleared before disposal, so SelectedExpression never points at the removed
        /// item.
        /// </summary>
        private void RemoveExpressionFromTree(ExpressionViewModelBase expression)
        {
            var container = expression.Parent?.Children ?? Expressions;
            container.Remove(expression);
            SelectedExpression = null;

            expression.Dispose();

            UpdateShowOperatorFlag(container);
            _expressionsUpdated.OnNext(Expressions);
        }

        private ExpressionViewModelBase GetInitialExpression()
        {
            return new NewExpressionPlaceholderViewModel(null);
        }

        private string GetExpressionsName()
        {
            var stringExpressionViewModelBuilder = _expressionViewModelBuilderFactory.GetStringExpressionViewModelBuilder();
            return stringExpressionViewModelBuilder.Build(Expressions);
        }

        /// <summary>
        /// Hides the operator on the first non-artificial item, then shows it on every item from
        /// the second position on. The second pass runs last, so it wins for any index past 0. For
        /// example, [A, B, +] gives A hidden and B and + shown.
        /// </summary>
        private void UpdateShowOperatorFlag(IReadOnlyCollection<ExpressionViewModelBase> expressions)
        {
            var f = expressions.Where(e => !e.IsArtifical).FirstOrDefault();
            if (f != null)
            {
                f.ShowOperator = false;
            }
            expressions
                .Skip(1)
                .DoNow(e => { e.ShowOperator = true; });
        }

        /// <summary>
        /// Overwrites any name the user typed; only changes reported by the subscription below
        /// trigger this.
        /// </summary>
        private void UpdateQueryName()
        {
            Name = GetExpressionsName();
        }

        #region Validations

        /// <summary>
        /// Examines only the top-level list; nested levels count only as far as ContainsEmptyChild
        /// reports for each top-level composite.
        /// </summary>
        private IObservable<bool> CanExecuteSubmit()
        {
            return _expressionsUpdated
                .Select(expressions =>
                {
                    // A tree holding nothing but placeholders cannot be submitted.
                    if (!expressions.Any(e => !e.IsArtifical))
                    {
                        return false;
                    }
                    // Every real top-level expression must be configured, and every top-level
                    // composite must have no empty child.
                    var expressionsAreConfigured = expressions
                        .Where(e => !e.IsArtifical)
                        .All(e => !e.IsEmpty);

                    var compositeExpressionsAreConfigured = expressions
                        .OfType<CompositeExpressionViewModel>()
                        .All(e => !e.ContainsEmptyChild);

                    return expressionsAreConfigured && compositeExpressionsAreConfigured;
                })
                .StartWith(false);
        }

        #endregion

        #region Expression changes observing

        /// <summary>
        /// Regenerates Name whenever the tree is pushed or the tags provider reports a changed
        /// logical operator.
        /// </summary>
        private void SubscribeToExpressionChanges()
        {
            // Both sources are seeded with StartWith, so CombineLatest fires once immediately.
            // Skip(1) drops that first value, keeping the Name set by SetContext until a real
            // change arrives.
            _expressionChangesSubscription = _expressionsUpdated
                .StartWith(Expressions)
                .CombineLatest(_tagsStateProvider
                        .ExpressionsLogicalOperatorChanged.AsObservable(this, false)
                        .StartWith<object>(Unit.Default),
                    (_, __) => Unit.Default)
                .Skip(1)
                .SafeSubscribe(_ =>
                {
                    UpdateQueryName();
                });
            _expressionChangesSubscription.DisposeWith(this);
        }

        #endregion
    }
}
