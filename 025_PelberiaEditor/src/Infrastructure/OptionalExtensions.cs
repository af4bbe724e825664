/*
 * Adds functional helpers to DynamicData's Optional<T>. They cover transforming (Map, Bind,
 * Flatten), filtering (Where), extracting with a fallback (Reduce, OrElse) and branching on
 * presence (Match, IfSome, IfNone). The helpers read Value only after finding HasValue true, so a
 * None passes straight through and callbacks for the present case never run on it. SelectMany lets
 * two Optionals be combined in query syntax of the form from a in x from b in y select ….
 */
namespace Pelberia.Editor.Infrastructure
{
    using System;
    using System.Reactive;
    using System.Threading.Tasks;

    using DynamicData.Kernel;

    public static class OptionalExtensions
    {
        /// <summary>
        /// Collapses a present but null value to None: Some(null) gives None, while Some(4) gives
        /// Some(4).
        /// </summary>
        public static Optional<T> Flatten<T>(this Optional<T?> optional)
            where T : struct
        {
            if (!optional.HasValue)
            {
                return Optional<T>.None;
            }

            if (!optional.Value.HasValue)
            {
                return Optional<T>.None;
            }

            return Optional<T>.Create(optional.Value.Value);
        }

        public static Optional<TResult> Map<TSource, TResult>(this Optional<TSource> optional, Func<TSource, TResult> mapping)
        {
            if (!optional.HasValue)
            {
                return Optional<TResult>.None;
            }

            return Optional<TResult>.Create(mapping(optional.Value));
        }

        public static T Reduce<T>(this Optional<T> optional, T defaultValue)
        {
            if (!optional.HasValue)
            {
                return defaultValue;
            }

            return optional.Value;
        }

        /// <summary>
        /// The factory runs only when the optional is empty, so a costly default is never built
        /// needlessly.
        /// </summary>
        public static T Reduce<T>(this Optional<T> optional, Func<T> getDefaultValue)
        {
            if (!optional.HasValue)
            {
                return getDefaultValue();
            }

            return optional.Value;
        }

        /// <summary>
        /// Unlike Reduce, this keeps the Optional wrapper and returns Some(elseValue) for None, so
        /// more helpers can be chained after it.
        /// </summary>
        public static Optional<T> OrElse<T>(this Optional<T> optional, T elseValue)
        {
            if (!optional.HasValue)
            {
                return Optional<T>.Create(elseValue);
            }

            return optional;
        }

        public static Optional<T> OrElse<T>(this Optional<T> optional, Func<T> getElseValue)
        {
            if (!optional.HasValue)
            {
                return Optional<T>.Create(getElseValue());
            }

            return optional;
        }

        public static Optional<T> Where<T>(this Optional<T> optional, Func<T, bool> predicate)
        {
            // The predicate is evaluated only when a value is present; a failing predicate turns
            // Some into None.
            if (!optional.HasValue || !predicate(optional.Value))
            {
                return Optional<T>.None;
            }

            return optional;
        }

        /// <summary>
        /// Unlike Map, the function here returns an Optional itself, so a None it produces is
        /// passed on rather than wrapped.
        /// </summary>
        public static Optional<TResult> Bind<TSource, TResult>(this Optional<TSource> optional, Func<TSource, Optional<TResult>> func)
        {
            if (!optional.HasValue)
            {
                return Optional<TResult>.None;
            }

            return func(optional.Value);
        }

        public static Optional<TResult> SelectMany<TSource, TCollection, TResult>(this Optional<TSource> optional, Func<TSource, Optional<TCollection>> collectionSelector, Func<TSource, TCollection, TResult> resultSelector)
        {
            // Traced for from a in Some(2) from b in Some(3) select a + b: Bind passes 2 to the
            // collection selector, and the Some(3) it returns is mapped through resultSelector(2,
            // 3), giving Some(5). If either step yields None, the result is None.
            return optional.Bind(source => collectionSelector(source).Map(result => resultSelector(source, result)));
        }

        public static void Match<T>(this Optional<T> optional, Action<T> success, Action fail)
        {
            // Both delegates are required even though only one is invoked, so a null branch throws
            // whether or not the optional has a value.
            if (success == null)
            {
                throw new ArgumentNullException(nameof(success));
            }

            if (fail == null)
            {
                throw new ArgumentNullException(nameof(fail));
            }

            if (optional.HasValue)
            {
                success(optional.Value);
                return;
            }

            fail();
        }

        public static Unit Match<T>(this Optional<T> optional, Func<T, Unit> success, Func<Unit> fail)
        {
            if (success == null)
            {
                throw new ArgumentNullException(nameof(success));
            }

            if (fail == null)
            {
                throw new ArgumentNullException(nameof(fail));
            }

            if (!optional.HasValue)
            {
                return fail();
            }

            return success(optional.Value);
        }

        public static void IfSome<T>(this Optional<T> optional, Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (optional.HasValue)
            {
                action(optional.Value);
            }
        }

        public static async Task IfSome<T>(this Optional<T> optional, Func<T, Task> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (optional.HasValue)
            {
                await action(optional.Value);
            }
        }

        public static void IfNone<T>(this Optional<T> optional, Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (!optional.HasValue)
            {
                action();
            }
        }
    }
}
