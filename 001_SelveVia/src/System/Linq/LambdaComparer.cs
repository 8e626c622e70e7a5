/*
 * Lets LINQ callers compare items with a lambda, and adds helpers for upcasting a sequence into a
 * list and searching a sequence that is not generic.
 */
using SelveVia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq
{
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _expression;

        public LambdaComparer(Func<T, T, bool> lambda) =>
            _expression = lambda;

        public bool Equals(T x, T y) => _expression(x, y);

        /// <summary>
        /// Every item hashes to 0, so hashing never separates items and Distinct decides equality
        /// only by calling the lambda against each item it has kept.
        /// </summary>
        public int GetHashCode(T obj) => 0;
    }

    public static class IEnumerableExtensionMethods
    {
        public static IEnumerable<T> Distinct<T>(
            this IEnumerable<T> list, Func<T, T, bool> lambda) =>
            list.Distinct(new LambdaComparer<T>(lambda));

        public static ICollection<NewT> ToCollection<T, NewT>(this IEnumerable<T> enumerable)
            where T : NewT
        {
            // The T : NewT constraint makes each Add an implicit conversion; the result is a new
            // list, not a view of the source.
            var result = new List<NewT>();
            foreach (var item in enumerable)
            {
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// FirstOrDefault for a sequence that is not generic: the first item the predicate
        /// accepts, or null.
        /// </summary>
        public static object FirstOrDefaultEnum(this System.Collections.IEnumerable enumerable, Func<object, bool> predicate)
        {
            foreach (var item in enumerable)
            {
                if (predicate(item))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
