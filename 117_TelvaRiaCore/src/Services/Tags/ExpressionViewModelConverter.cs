/*
 * Walks a ReportExpression tree and rebuilds it as view models. Group nodes become
 * CompositeExpressionViewModel containers, constants become SimpleExpressionViewModel leaves, and
 * non-group binary nodes are flattened into the current container. Each view model's Operator
 * records the logical operator joining it to the sibling before it, and the first child of a group
 * gets None. Nodes with no parent collect in _rootExpressions, which Convert returns as a copy;
 * that list is not cleared between calls.
 */
using TelvaRia.Core.Services.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags
{
    public class ExpressionViewModelConverter : ExpressionVisitor, IExpressionViewModelConverter
    {
        private readonly ITagsStateProvider _tagsStateProvider;
        private readonly List<ExpressionViewModelBase> _rootExpressions;
        public ExpressionViewModelConverter(ITagsStateProvider tagsStateProvider)
        {
            _tagsStateProvider = tagsStateProvider;
            _rootExpressions = new List<ExpressionViewModelBase>();
        }

        public IReadOnlyCollection<ExpressionViewModelBase> Convert(ReportExpression expression)
        {
            Visit(expression);

            return _rootExpressions.ToList();
        }

        /// <summary>
        /// Top-level nodes start with And as their operator; a CollectionExpression at the root is
        /// refused with NotSupportedException.
        /// </summary>
        protected override void Visit(ReportExpression expression)
        {
            if (expression is CollectionExpression)
            {
                throw new NotSupportedException("ExpressionViewModelConverter does not support parameters of type CollectionExpression");
            }

            if (expression.IsGroup)
                VisitGroup(expression, LogicalOperator.And);
            else
                VisitExpression(expression, LogicalOperator.And);
        }

        /// <summary>
        /// The new container is attached to its parent before its children are visited, so the
        /// children land inside it. Example: a group over (a And b) Or c gives children a with
        /// None, b with And and c with Or.
        /// </summary>
        private void VisitGroup(ReportExpression group, LogicalOperator prevGroupOperator,
            CompositeExpressionViewModel parentExpression = null)
        {
            var subGroup = group as BinaryExpression;
            var groupExpressionViewModel = new CompositeExpressionViewModel(_tagsStateProvider, parentExpression)
            {
                Operator = prevGroupOperator,
            };

            if (parentExpression != null)
            {
                parentExpression.Children.Add(groupExpressionViewModel);
            }
            else
            {
                _rootExpressions.Add(groupExpressionViewModel);
            }

            // A nested group on the left inherits prevGroupOperator rather than None.
            if (subGroup.Left.IsGroup)
                VisitGroup(subGroup.Left, prevGroupOperator, groupExpressionViewModel);
            else
                VisitExpression(subGroup.Left, LogicalOperator.None, groupExpressionViewModel);

            if (subGroup.Right.IsGroup)
                VisitGroup(subGroup.Right, subGroup.Op, groupExpressionViewModel);
            else
                VisitExpression(subGroup.Right, subGroup.Op, groupExpressionViewModel);
        }

        /// <summary>
        /// Flattens a non-group binary node into parentExpression: the left side takes the operator
        /// passed in, and the right side takes this node's Op.
        /// </summary>
        private void VisitBinaryExpression(BinaryExpression expression, LogicalOperator logicalOperator,
            CompositeExpressionViewModel parentExpression = null)
        {
            if (expression.Left.IsGroup)
                VisitGroup(expression.Left, logicalOperator, parentExpression);
            else
                VisitExpression(expression.Left, logicalOperator, parentExpression);

            if (expression.Right.IsGroup)
                VisitGroup(expression.Right, expression.Op, parentExpression);
            else
                VisitExpression(expression.Right, expression.Op, parentExpression);
        }

        /// <summary>
        /// Expressions that are neither binary nor constant add nothing to the result.
        /// </summary>
        private void VisitExpression(ReportExpression expression, LogicalOperator logicalOperator,
            CompositeExpressionViewModel parentExpression = null)
        {
            if (expression is BinaryExpression binaryExpression)
            {
                VisitBinaryExpression(binaryExpression, logicalOperator, parentExpression);
            }
            else if (expression is ConstantExpression constantExpression)
            {
                // The constant's Value and the parent reference both go into the new leaf.
                var simpleExpression = new SimpleExpressionViewModel(_tagsStateProvider, constantExpression.Value, parentExpression)
                {
                    Operator = logicalOperator,
                };

                if (parentExpression != null)
                {
                    parentExpression.Children.Add(simpleExpression);
                }
                else
                {
                    _rootExpressions.Add(simpleExpression);
                }
            }
        }
    }
}
