/*
 * Combines optional filter predicates over T into one lambda joined by AndAlso. Callers chain When
 * calls and then call Build once. The generic When adds its predicate only when the filter value
 * is non-null. Each input lambda has its own parameter, so Build rewrites every body to use the
 * builder's single shared parameter before joining them.
 */
using System.Linq.Expressions;

namespace Pelberia.Data.Local
{
    class ExpressionBuilder<T>
    {
        private readonly ParameterExpression _param;
        private readonly IList<Expression<Func<T, bool>>> _predicates = new List<Expression<Func<T, bool>>>();

        internal ExpressionBuilder()
        {
            _param = Expression.Parameter(typeof(T));
        }

        /// <summary>
        /// A non-nullable value-type filter value is never null, so its predicate is always added;
        /// only a null reference or an empty nullable skips it.
        /// </summary>
        public ExpressionBuilder<T> When<TValue>(TValue filterValue, Expression<Func<T, bool>> predicate)
        {
            if (filterValue != null)
            {
                _predicates.Add(predicate);
            }
            return this;
        }

        public ExpressionBuilder<T> When(Expression<Func<T, bool>> predicate)
        {
            _predicates.Add(predicate);
            return this;
        }

        public Expression<Func<T, bool>> Build()
        {
            // With no predicates the result is null rather than an always-true lambda, so callers
            // must handle null.
            if(_predicates.Count == 0)
            {
                return null;
            }

            if (_predicates.Count == 1)
            {
                return RebindPredicate(_predicates[0]);
            }

            // Example: three predicates give (p0 AndAlso p1) AndAlso p2, all bound to _param and
            // short-circuited left to right.
            var body = GetBody(_predicates[0]);
            for (int i = 1; i < _predicates.Count; i++)
            {
                body = Expression.AndAlso(body, GetBody(_predicates[i]));
            }
            return Expression.Lambda<Func<T, bool>>(body, _param);
        }

        private Expression<Func<T, bool>> RebindPredicate(Expression<Func<T, bool>> predicate)
        {
            return Expression.Lambda<Func<T, bool>>(RebindParameter(predicate.Body, predicate.Parameters[0], _param), _param);
        }

        private Expression GetBody(Expression<Func<T, bool>> predicate)
        {
            return RebindParameter(predicate.Body, predicate.Parameters[0], _param);
        }

        private static Expression RebindParameter(Expression body, ParameterExpression from, ParameterExpression to)
        {
            return new ParameterReplacer(from, to).Visit(body);
        }

        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private ParameterExpression _from, _to;
            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }
            /// <summary>
            /// Matches by reference, so only the exact parameter object being rebound is swapped;
            /// any other parameter passes through unchanged.
            /// </summary>
            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
