/*
 * A small pattern-matching helper. The value is captured first, then Case calls append predicate
 * and result pairs to the list, and Match runs the first pair whose predicate accepts the value.
 * Cases are tested in the order they were added. Result lambdas run only for the chosen case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melletra.DotNetCore.Utility
{
    public class MatchCase<T> : List<Tuple<Predicate<T>, Func<object>>>
    {
        private T _matchValue;

        public static MatchCase<T> For(T value)
        {
            return new MatchCase<T>(value);
        }

        public MatchCase(T value)
        {
            _matchValue = value;
        }

        public MatchCase<T> Case(Predicate<T> predicate, Func<object> lambda)
        {
            this.Add(Tuple.Create(predicate, lambda));
            return this;
        }

        public MatchCase<T> Case(Predicate<T> predicate, object result)
        {
            return Case(predicate, () => result);
        }

        public MatchCase<T> Case(T value, Func<object> lambda)
        {
            // Equality is tested with the case value's own Equals, called on the value given to
            // Case.
            return Case((T v) => value.Equals(v), lambda);
        }

        public MatchCase<T> Case(T value, object result)
        {
            return Case((T v) => value.Equals(v), result);
        }

        public object Match()
        {
            // Only the first matching case is evaluated. With no match the result is null.
            var result = this.FirstOrDefault(t => t.Item1(_matchValue));
            if (result != null)
            {
                return result.Item2();
            }
            return null;
        }

        /// <summary>
        /// The cast unboxes the result, so T2 must match the result's runtime type. A null result
        /// cast to a non-nullable value type throws.
        /// </summary>
        public T2 Match<T2>()
        {
            return (T2)Match();
        }
    }

    /// <summary>
    /// This non-generic class lets callers write MatchCase.For(x), with T inferred from the
    /// argument.
    /// </summary>
    public class MatchCase
    {
        public static MatchCase<T> For<T>(T value)
        {
            return new MatchCase<T>(value);
        }
    }
}
